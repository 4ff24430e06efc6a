/*
 * Keeps the player's look sensitivity and two axis-inversion flags as named items of a config
 * section stored under "Game_Sensitivity". The constructor seeds the items from Player's current
 * values. Gather copies Player's values into the items and Apply copies them back onto Player. The
 * properties read and write only the items, so a change made through them reaches Player only when
 * Apply runs.
 */
using FiringRange2.Logic.Stage;
using Quasar.GameUtils.Config;
using Quasar.Global;
using Quasar.GameUtils.Logic.Mode;

namespace FiringRange2.Config
{
    public class SensitivityConfig : ConfigSection
    {
        /// <summary>
        /// Name of the section, passed to the base constructor. The other three constants are item
        /// keys used by the constructor, the properties, Gather and Apply, so a renamed key must
        /// match in every place.
        /// </summary>
        const string GAME_SENSITIVITY = "Game_Sensitivity";
        const string SENSITIVITY = "Sensitivity";
        const string INVERT_VERTICAL = "InvertVertical";
        const string INVERT_HORIZONTAL = "InvertHorizontal";

        public float Sensitivity
        {
            get
            {
                return GetItem<float>(SENSITIVITY).Value;
            }
            set
            {
                GetItem<float>(SENSITIVITY).Value = value;
            }
        }

        public bool InvertVertical
        {
            get
            {
				return GetItem<bool>(INVERT_VERTICAL).Value;
            }
            set
            {
                GetItem<bool>(INVERT_VERTICAL).Value = value;
            }
        }

        public bool InvertHorizontal
        {
            get
            {
				return GetItem<bool>(INVERT_HORIZONTAL).Value;
            }
            set
            {
                GetItem<bool>(INVERT_HORIZONTAL).Value = value;
            }
        }

        public SensitivityConfig() : base(GAME_SENSITIVITY)
        {
            AddItem(ConfigParameter.CreateFloatParameter(SENSITIVITY, Player.Sensitivity));
            AddItem(ConfigParameter.CreateBoolParameter(INVERT_VERTICAL, Player.InvertVertical));
            AddItem(ConfigParameter.CreateBoolParameter(INVERT_HORIZONTAL, Player.InvertHorizontal));
        }

        protected override void Gather()
        {
            GetItem<float>(SENSITIVITY).Value = Player.Sensitivity;
            GetItem<bool>(INVERT_VERTICAL).Value = Player.InvertVertical;
            GetItem<bool>(INVERT_HORIZONTAL).Value = Player.InvertHorizontal;
        }

        public override void Apply()
        {
            Player.Sensitivity = GetItem<float>(SENSITIVITY).Value;
            Player.InvertVertical = GetItem<bool>(INVERT_VERTICAL).Value;
            Player.InvertHorizontal = GetItem<bool>(INVERT_HORIZONTAL).Value;
        }
    }
}
