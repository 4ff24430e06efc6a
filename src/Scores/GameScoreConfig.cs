using Quasar.GameUtils.Config;

namespace FiringRange2.Scores
{
    /// <summary>
    /// Represents the game specific config section.
    /// </summary>
    public class GameScoreConfig : ConfigSection
    {
        /// <summary>
        /// The game P2P config section.
        /// </summary>
        private const string GAME_P2P = "Game_P2P";

        /// <summary>
        /// The P2P score flag.
        /// </summary>
        private const string P2P_SCORES_ENABLED = "P2P_Scores_Enabled";

        /// <summary>
        /// Gets or sets a value indicating whether P2P scores are enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if P2P scores are enabled; otherwise, <c>false</c>.
        /// </value>
        public bool P2PEnabled
        {
            // The stored item, not GameScoreManager, is the source; the two sync only through
            // Gather and Apply.
            get
            {
                return this.GetItem<bool>(P2P_SCORES_ENABLED).Value;
            }
            set
            {
                this.GetItem<bool>(P2P_SCORES_ENABLED).Value = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameScoreConfig" /> class.
        /// </summary>
        public GameScoreConfig()
            : base(GAME_P2P)
        {
            // Peer score sharing defaults to on.
            this.AddItem(ConfigParameter.CreateBoolParameter(P2P_SCORES_ENABLED, true));
        }

        /// <summary>
        /// Gathers this instance.
        /// </summary>
        protected override void Gather()
        {
            // Copies the live manager setting into the stored item before saving.
            this.GetItem<bool>(P2P_SCORES_ENABLED).Value = GameScoreManager.EnableP2P;
        }

        /// <summary>
        /// Forces the object to configure itself according to the set settings.
        /// </summary>
        public override void Apply()
        {
            // Pushes the stored value into the manager, the reverse of Gather.
            GameScoreManager.EnableP2P = this.GetItem<bool>(P2P_SCORES_ENABLED).Value;
        }
    }
}
