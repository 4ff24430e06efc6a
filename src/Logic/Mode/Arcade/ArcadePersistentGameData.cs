/*
 * Holds per-player arcade state that outlives a single round: unlock progress, past battle
 * records, the range and light choices, and an optional multiplayer session. Each new round gets
 * fresh game data built from this object. Update drives the session every frame after the base
 * update. Dispose saves both records before tearing the session down.
 */
using Quasar.GameUtils.Logic.Mode;
using System;
using FiringRange2.Logic.Mode.Arcade.Multiplayer;
using Quasar.GameUtils.Network;
using Quasar.Language;

namespace FiringRange2.Logic.Mode.Arcade
{
    class ArcadePersistentGameData : SimplePersistentGameData<ArcadeGameSetup>
    {
        private UnlockData unlockData;
        public UnlockData UnlockData { get { return unlockData; } }

        private PastBattles pastBattles;
        public PastBattles PastBattles { get { return pastBattles; } }

        public enum Ranges
        {
            Short,
            Long,
            /// <summary>
            /// Count follows the real values, so its numeric value, 2, equals the number of ranges.
            /// </summary>
            Count
        }

        private Ranges range;

        public Ranges Range
        {
            get { return range; }
            set { range = value; }
        }



        public enum LightSettings
	    {
            Day,
            Night,
            Count
	    }

        private LightSettings lightSetting;

        public LightSettings LightSetting
        {
            get { return lightSetting; }
            set { lightSetting = value; }
        }

        public ArcadePersistentGameData(ArcadeGameSetup setup)
            : base(setup)
        {
            // Both records are built from the setup's player index, so they belong to the player
            // who started the mode.
            this.unlockData = new UnlockData(setup.PlayerIndex);
            this.pastBattles = new PastBattles(setup.PlayerIndex);
        }

        /// <summary>
        /// The base class calls this for each new round, and the round's data receives this object
        /// rather than a copy of its settings.
        /// </summary>
        protected override GameData DoPrepareNextRound()
        {
            return new ArcadeGameData(this);
        }

        

        public void LevelPassed()
        {
        }


        /// <summary>
        /// This is false before InitMultiplayer and after DisposeMultiplayer, because the field is
        /// null then.
        /// </summary>
        public bool IsMultiplayer { get { return multiplayer != null && multiplayer.Active; } }

        private Multiplayer.Multiplayer multiplayer;
        public Multiplayer.Multiplayer Multiplayer { get { return multiplayer; } }

        /// <summary>
        /// Any earlier session is disposed first, so at most one Multiplayer exists at a time;
        /// handlers attached to the old one are not carried over to the new one.
        /// </summary>
        public void InitMultiplayer(SessionType networkType)
        {
            if (multiplayer != null)
                multiplayer.Dispose();

            multiplayer = new Multiplayer.Multiplayer(this, networkType);
        }

        public void DisposeMultiplayer()
        {
            // Clearing the field after disposing makes repeated calls, including the one from
            // Dispose, do nothing.
            if (multiplayer != null)
            {
                multiplayer.Dispose();
                multiplayer = null;
            }
        }

        

        public void LostGame()
        {
        }

        

        public override void Update()
        {
            base.Update();

            if (multiplayer != null)
            {
                multiplayer.Update();
            }
        }

        public override void Dispose()
        {
            // Both saves run before the session is disposed and before the base disposal.
            unlockData.Save(false);
            pastBattles.Save(false);

            DisposeMultiplayer();

            base.Dispose();
        }


        /// <summary>
        /// Any value other than Night, including Count, gets the day text.
        /// </summary>
        public static string GetLightSettingDescription(LightSettings setting)
        {
            switch (setting)
            {
                case LightSettings.Night:
                    return LanguageExtender.Translate("SETTING_NIGHT");
                default:
                    return LanguageExtender.Translate("SETTING_DAY");
            }
        }
    }
}
