// Stand-in for the Quasar engine's GUI sections: a section showing a layout, and the engine's own plain screens.
using System;
using Quasar.GameUtils.Game;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;

namespace Quasar.GameUtils.Sections
{
    /// <summary>
    /// A section that shows a layout. The layout is shown (its template makes the elements) when
    /// the section becomes current: in InitSection, or at the first MainLoop if that comes first.
    /// Each MainLoop gives the layout one frame of input.
    /// </summary>
    public partial class GUISection
    {
        private LayoutScene layoutScene;


        public GUISection(int id, Layout layout)
            : base(id)
        {
            Layout = layout;
        }

        public Layout Layout { get; private set; }

        protected override void initScenes()
        {
            base.initScenes();
            ShowLayout();
        }

        public override void MainLoop()
        {
            ShowLayout();
            Layout.Update();
            base.MainLoop();
        }

        public override void Dispose()
        {
            Layout.Dispose();
            base.Dispose();
        }

        /// <summary>The content of the engine's plain screens: a text, a "Back" prompt, and B running back.</summary>
        internal void AddPlainContent(string text, Action back)
        {
            Layout.AddControl(new TextControl(Layout, text));
            ButtonInstructions instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.B, "Back");
            Layout.AddControl(instructions);
            Layout.OnCancel += (layout, who) =>
            {
                back();
                return true;
            };
        }

        private void ShowLayout()
        {
            if (layoutScene != null)
                return;
            layoutScene = new LayoutScene(Layout);
            AddScene(layoutScene, false);
        }
    }

    /// <summary>The engine's results screen; only its id is used here.</summary>
    public static partial class MultiplayerShowResultsSection
    {
        public const int StateID = 4;
    }

    /// <summary>The engine's high-score screen; only its id is used here.</summary>
    public static partial class DynamicHighScoresSection
    {
        public const int StateID = 5;
    }

    /// <summary>The engine's intro screen; only its shader setting is kept here.</summary>
    public static partial class SplashScreenSection
    {
        public static string Shader { get; set; }
    }

    /// <summary>Shows an error's message; B goes to the game's main screen.</summary>
    public partial class ExceptionSection
    {
        public ExceptionSection(Exception exception)
            : base(2, new Layout("", "Error", null))
        {
            AddPlainContent(exception.Message, () => BaseGame.Instance.GoToMainScreen());
        }
    }

    /// <summary>The controls of a stage, as the game reads them; B goes back to the section it came from.</summary>
    public partial class HowToPlaySection
    {
        public HowToPlaySection(int backId, string templateName)
            : base(14, new Layout("", "How to play", templateName))
        {
            AddPlainContent(
                "Right trigger or A: fire\nLeft trigger: zoom\nX: reload\nY: switch weapon\n" +
                "Right stick press: knife\nLeft stick press (sniper, zoomed): hold breath\nStart: pause",
                () => BaseGame.Instance.NextGameSectionId = backId);
        }
    }

    /// <summary>A plain credits page; B goes back to the section it came from.</summary>
    public partial class CreditsSection
    {
        public CreditsSection(int backId, string templateName)
            : base(17, new Layout("", "Credits", templateName))
        {
            AddPlainContent("Thanks for playing!", () => BaseGame.Instance.NextGameSectionId = backId);
        }
    }
}

namespace Quasar.GameUtils.OtherGames
{
    /// <summary>A plain "other games" page that lists none; B goes back to the section it came from.</summary>
    public partial class OtherGamesSection
    {
        public OtherGamesSection(int backId, Quasar.Render.RenderPass2D renderPass, string gameName)
            : base(15, new Quasar.GUI.Layout("", "Other games", null))
        {
            AddPlainContent("No other games are listed here.", () => BaseGame.Instance.NextGameSectionId = backId);
        }
    }
}
