/*
 * Exposes the game's settings as static properties backed by one shared GameConfig that the static
 * constructor creates. The instance constructor builds three sections (general, score/P2P and
 * sensitivity) and registers each with the base ConfigFile through AddItem. SaveConfig and
 * LoadConfig then act on that registered set through the base Save and Load. Each static property
 * reads or writes straight through to a field of its section on the shared instance.
 */
using System;
using Quasar.GameUtils.Config;

namespace FiringRange2.Config
{
    class GameConfig : ConfigFile
    {
        private GeneralConfigSection generalConfig;

        private Scores.GameScoreConfig p2pConfig;

        private static GameConfig instance;

        public static GameConfig Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Runs before any static member is first used, so the static properties below can
        /// dereference instance without a null check.
        /// </summary>
        static GameConfig()
        {
            instance = new GameConfig();
        }

        public GameConfig()
            : base("config.xml", "Config")
        {
            generalConfig = new GeneralConfigSection(0.8f, 0.5f);

            AddItem(generalConfig);
            
            p2pConfig = new Scores.GameScoreConfig();

            AddItem(p2pConfig);

            sensitivityConfig = new SensitivityConfig();

            AddItem(sensitivityConfig);
        }

        public static Boolean VibrationEnabled
        {
            get { return instance.generalConfig.VibrationEnabled; }
            set { instance.generalConfig.VibrationEnabled = value; }
        }

        public static Boolean P2PEnabled
        {
            get { return instance.p2pConfig.P2PEnabled; }
            set { instance.p2pConfig.P2PEnabled = value; }
        }

        /// <summary>
        /// Assigned in the constructor like the other sections. It has no initializer, so declaring
        /// it after the constructor does not affect the order in which it is set.
        /// </summary>
        private SensitivityConfig sensitivityConfig;

        public static Single Sensitivity
        {
            get { return instance.sensitivityConfig.Sensitivity; }
            set { instance.sensitivityConfig.Sensitivity = value; }
        }

        public static Boolean InvertHorizontal
        {
            get { return instance.sensitivityConfig.InvertHorizontal; }
            set { instance.sensitivityConfig.InvertHorizontal = value; }
        }

        public static Boolean InvertVertical
        {
            get { return instance.sensitivityConfig.InvertVertical; }
            set { instance.sensitivityConfig.InvertVertical = value; }
        }

        /// <summary>
        /// Persists every section added by AddItem in the constructor.
        /// </summary>
        public static void SaveConfig()
        {
            instance.Save();
        }

        public static void LoadConfig()
        {
            instance.Load();
        }
    }
}
