// Stand-in for the Quasar engine's GUI templates: menu colours, fonts and sounds, and the hooks that make the elements of layouts.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using Quasar.GUI.Elements;
using Quasar.Meshes.Text;

namespace Quasar.GameUtils.Template
{
    /// <summary>The menu theme. Its Create* hooks make the elements of a layout when the layout is shown.</summary>
    public partial class GameTemplate
    {
        protected Quasar.Audios.PooledAudio interactionAudio, selectorAudio, cancelAudio, moveAudio;
        protected string interactAudioName = "MenuInteract";
        protected string selectorAudioName = "MenuSelector";
        protected string standardFont = "Standard";
        protected float[] HUDRectangleMargins = new float[4];
        protected float[] HUDRectanglePatternSize = new float[2];

        /// <summary>The last template made becomes the current one.</summary>
        public GameTemplate()
        {
            Instance = this;
        }

        public static GameTemplate Instance { get; private set; }

        public static Vector3 TitleColor { get; set; } = Vector3.One;
        public static Vector3 DialogTitleColor { get; set; } = Vector3.One;
        public static Vector3 DialogTitleColorDisabled { get; set; } = Vector3.One;

        public static BitmapFont TitleFont { get { return BitmapFontManager.Fonts["Title"]; } }
        public static BitmapFont StandardFont { get { return BitmapFontManager.Fonts[Instance.standardFont]; } }

        public static Quasar.Audios.PooledAudio InteractionAudio { get { return Instance.interactionAudio; } }
        public static Quasar.Audios.PooledAudio SelectorAudio { get { return Instance.selectorAudio; } }
        public static Quasar.Audios.PooledAudio MoveAudio { get { return Instance.moveAudio; } }
        public static Quasar.Audios.PooledAudio LayoutCancelAudio { get { return Instance.cancelAudio; } }

        /// <summary>Lets a layout call the protected CreateElement hook on its root element.</summary>
        internal void FillLayoutElement(Layout layout, LayoutElement element)
        {
            CreateElement(layout, element);
        }
    }

    /// <summary>The templates by name; a layout uses the one registered under its template name.</summary>
    public partial class TemplateManager
    {
        private readonly Dictionary<string, GameTemplate> templates = new Dictionary<string, GameTemplate>();

        public static TemplateManager Templates { get; } = new TemplateManager();

        public void AddTemplate(string name, GameTemplate template)
        {
            templates[name] = template;
        }

        internal GameTemplate Find(string name)
        {
            GameTemplate template;
            return name != null && templates.TryGetValue(name, out template) ? template : null;
        }
    }
}

namespace Quasar.GameUtils.Game
{
    public static partial class ArcadeGameTemplate
    {
        /// <summary>The ids of the arcade menu sections; the game's own ids match them.</summary>
        public enum MenuSections
        {
            MainMenu = 0,
            PlayerModeSelection = 11,
            MultiplayerQuickJoin = 24,
            SinglePlayer = 29
        }
    }
}
