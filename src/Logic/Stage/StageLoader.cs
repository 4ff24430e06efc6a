/*
 * Turns the options chosen for a stage into a Stage through one shared StageLoader. Callers set
 * StageParameters first, LoadStage builds the stage from them, and CreateSection wraps the result
 * in a StageSection.
 */
using System.Collections.Generic;
using static FiringRange2.Logic.Stage.Weapon;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;
using Quasar.GameUtils.Sections;
using FiringRange2.Sections;

namespace FiringRange2.Logic.Stage
{
    class StageParameters
    {
        private PlayerIndex playerIndex;

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
            set { playerIndex = value; }
        }

        /// <summary>
        /// Created once and exposed without a setter, so callers fill this list in place.
        /// </summary>
        List<WeaponTypes> weapons = new List<WeaponTypes>();
        public List<WeaponTypes> Weapons
        {
            get { return weapons; }
        }

        private bool isMultiplayer;

        public bool IsMultiplayer
        {
            get { return isMultiplayer; }
            set { isMultiplayer = value; }
        }
    }

    class StageLoader : IStageLoader
    {
        static StageLoader instance;
        public static StageLoader Instance { get { return instance; } }

        /// <summary>
        /// The single instance is created when the type is first initialized.
        /// </summary>
        static StageLoader()
        {
            instance = new StageLoader();
        }

        StageParameters stageParameters;
        public StageParameters StageParameters
        {
            get { return stageParameters; }
            set { stageParameters = value; }
        }

        /// <summary>
        /// StageParameters must be assigned first; the same parameters are reused on every call.
        /// </summary>
        public IStage LoadStage()
        {
            // Multiplayer stages use the Multiplayer play mode and all others use Standard. Weapons
            // are set before the player.
            Stage stage = new Stage(stageParameters.IsMultiplayer ? Stage.PlayModes.Multiplayer : Stage.PlayModes.Standard);

            stage.SetWeapons(stageParameters.Weapons);
            stage.SetPlayer(stageParameters.PlayerIndex);

            return stage;
        }

        /// <summary>
        /// The section that shows a loaded stage.
        /// </summary>
        public GameSection CreateSection(IStage stage)
        {
            // The cast throws if the stage did not come from LoadStage or is otherwise not a
            // Stage.
            return new StageSection((Stage)stage);
        }
    }
}
