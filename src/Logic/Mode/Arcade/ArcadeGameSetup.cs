/*
 * Starts arcade mode as a single-player setup for one controller and gives it arcade persistent
 * game data built from this setup.
 */
using Quasar.GameUtils.Logic.Mode;
using Microsoft.Xna.Framework;

namespace FiringRange2.Logic.Mode.Arcade
{
    internal class ArcadeGameSetup : SinglePlayerSetup<GameMode>
    {
        public ArcadeGameSetup(PlayerIndex playerIndex)
            :base(GameMode.Arcade,playerIndex)
        {
        }

        public override PersistentGameData SetupPersistentData()
        {
            return new ArcadePersistentGameData(this);
        }
    }
}
