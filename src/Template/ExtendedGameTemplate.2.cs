/*
 * Gives the shared template system this game's look: a fixed button size, fonts fetched lazily
 * from BitmapFontManager, pooled menu sounds, title colours, HUD rectangle settings and two named
 * group layouts registered when the template is constructed. The Create overrides map control type
 * strings and the main-menu group id to the game's own elements, and anything unmatched falls back
 * to the base template. It also owns a shot sound that is created in the constructor and released
 * in Dispose.
 */
namespace FiringRange2.Template
{
    using FiringRange2.Scores;
    using FiringRange2.Template.Controls;
    using Microsoft.Xna.Framework;
    using Quasar.Audios;
    using Quasar.Elements.Cameras;
    using Quasar.GameUtils.Template;
    using Quasar.GameUtils.Template.Controls;
    using Quasar.GUI;
    using Quasar.GUI.Controls;
    using Quasar.GUI.Controls.GroupControls;
    using Quasar.GUI.Elements;
    using Quasar.Meshes.Text;

    internal class ExtendedGameTemplate : GameTemplate
    {
        public static string Template = "Game";
        private SimpleAudio shotAudio;
        /// <summary>
        /// Static caches filled on first access and then shared by every instance.
        /// </summary>
        private static BitmapFont menuFont = null;
        private static BitmapFont hudFont = null;
        private static BitmapFont hudBigFont = null;

        public static BitmapFont MenuFont
        {
            get
            {
                if (menuFont == null)
                {
                    menuFont = BitmapFontManager.Fonts["Menu"];
                }

                return menuFont;
            }
        }

        public static BitmapFont HUDFont
        {
            get
            {
                if (hudFont == null)
                {
                    hudFont = BitmapFontManager.Fonts["HUD"];
                }

                return hudFont;
            }
        }

        public static BitmapFont HUDBigFont
        {
            get
            {
                if (hudBigFont == null)
                {
                    hudBigFont = BitmapFontManager.Fonts["HUDBig"];
                }

                return hudBigFont;
            }
        }

        #region Standard settings
        public override Vector2 GetButtonSize(Button button)
        {
            // Every button gets the same size and the argument is ignored, which lets callers such
            // as LobbyItem pass null.
            return new Vector2(460, 38);
        }
        #endregion

        public SimpleAudio ShotAudio
        {
            get
            {
                return shotAudio;
            }
        }

        public ExtendedGameTemplate()
        {
            // Overrides one base HUD margin entry and sets both pattern-size entries to 512.
            HUDRectangleMargins[3] = 17;
            HUDRectanglePatternSize[1] = HUDRectanglePatternSize[0] = 512;

            // The interaction and selector sounds come from the names in base fields, and the back
            // and move sounds use fixed asset keys.
            interactionAudio = new PooledAudio(SoundEffectManager.SoundEffects[interactAudioName], 3);
            selectorAudio = new PooledAudio(SoundEffectManager.SoundEffects[selectorAudioName], 5);
            cancelAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuBack"], 3);
            moveAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuMove"], 3);

            // Colours are given as 0 to 255 RGB values and converted to the vector form the
            // template uses.
            TitleColor = Quasar.Global.GameMath.RGBToVector(255, 228, 159);
            DialogTitleColor = Quasar.Global.GameMath.RGBToVector(255, 229, 179);
            DialogTitleColorDisabled = Quasar.Global.GameMath.RGBToVector(200, 159, 93);

            standardFont = "Standard";

            // MainMenuGroup is a looping horizontal row placed a quarter of the pseudo back-buffer
            // up and left. CreateGroupControl matches this same id.
            GroupConfiguration groupConfig = new GroupConfiguration();
            groupConfig.Loop = true;
            groupConfig.NavigateMode = GroupNavigateMode.Horizontal;
            groupConfig.Position = new Vector2(-Camera2D.PseudoBackBufferWidth * 0.25f, -Camera2D.PseudoBackBufferHeight * 0.25f);
            groupConfig.Margin = 0;
            groupConfig.HorizontalMode = GroupHorizontalLayoutMode.Right;
            GroupConfigurationManager.Config.AddConfig("MainMenuGroup", groupConfig);

            // A new object is built instead of editing the first one, which has already been
            // handed to the manager.
            groupConfig = new GroupConfiguration();
            groupConfig.Loop = true;
            groupConfig.NavigateMode = GroupNavigateMode.Vertical;
            groupConfig.Margin = 10;
            GroupConfigurationManager.Config.AddConfig("MainGroup", groupConfig);

            shotAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Guns/AWPShot"]);
        }

        #region Control / object creation
        public override Quasar.GUI.Elements.GroupControlElement CreateGroupControl(GroupControl control, Group group)
        {
            // Only selectors and buttons in MainMenuGroup get menu-style items, and everything
            // else goes to the base template.
            if (group.Id == "MainMenuGroup")
            {
                switch (control.ControlType)
                {
                    case "Selector":
                        return new MenuSelectorItem((Selector)control);
                    case "Button":
                        return new FiringRange2.Template.MenuButtonItem((Button)control);
                }
            }

            return base.CreateGroupControl(control, group);
        }

        public override DialogNode CreateDialog(Layout layout, Dialog dialog)
        {
            // The layout argument is unused, and every dialog becomes an ExtendedGameDialogNode.
            return new ExtendedGameDialogNode(dialog);
        }

        public override GroupNode CreateGroup(Group group)
        {
            GroupNode node = base.CreateGroup(group);

            return node;
        }

        public override Quasar.Element CreateControl(Control control)
        {
            switch (control.ControlType)
            {
                case "HighScores":
                    return new ProHighScoresNode((Quasar.GameUtils.Template.Controls.ProHighscores<GameHighscore>)control);
                case "Shop":
                    return new ShopItem((Shop)control);
                case "QuickJoin":
                    return new QuickJoinStatusItem((QuickJoinStatus)control);
                case "FindGames":
                    return new FindGamesItem((FindGames)control);
                case "Lobby":
                    return new LobbyItem((Lobby)control);
                case "PastBattles":
                    return new PastBattlesItem((PastBattles)control);
                case "GlobalStats":
                    return new GlobalStatsItem((GlobalStats)control);
                // Returning null stops the base template from creating anything for this control.
                case "PressAToStart":
                    return null;
                case "JoinInvited":
                    return new JoinGameStatusItem((JoinGameStatus)control);
            }

            return base.CreateControl(control);
        }
        #endregion

        #region Helpers
        protected override void CreateElement(Layout layout, LayoutElement element)
        {
            // Each layout element gets a title built from its layout.
            element.addChild(new ExtendedLayoutTitle(layout));
        }
        #endregion

        #region Dispose
        public override void Dispose()
        {
            // Nulling the field after disposing it makes a repeated Dispose skip the sound.
            if (shotAudio != null)
            {
                shotAudio.Dispose();
                shotAudio = null;
            }

            base.Dispose();
        }
        #endregion
    }
}
