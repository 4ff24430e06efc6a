using System;
using Quasar.GUI.Elements;
using Quasar.GameUtils.Template;
using Quasar.GUI;
using Quasar.GameUtils.Meshes;
using Quasar.Input;
using Microsoft.Xna.Framework;
using Quasar.Meshes.Text;
using Quasar.Language;

#if WINDOWS_PHONE
using Microsoft.Phone.Tasks;
#endif

namespace FiringRange2.Template
{
    public class ExtendedGameDialogNode : DialogNode
    {
        Quasar.RenderItem item;

        private const float WIDTH = 550f, HEIGHT = 400f;

        private const float TOP_HEIGHT = 40f, BOTTOM_HEIGHT = 64f, TOP_MARGIN = 32f, BORDER = 94f, MARGIN = 32f;
        public ExtendedGameDialogNode(Quasar.GUI.Dialog dialog) : base(dialog)
        {
            item = new Quasar.RenderItem();
            item.addMesh(new HUDRectangle(new Vector2(WIDTH, HEIGHT)));
            item.addMesh(new HUDDetailRectangle(new Vector2(WIDTH - MARGIN, HEIGHT - 2f * MARGIN))
            {
                Offset = new Vector2(0f, TOP_HEIGHT / 2.0f)
            });
            item.addMesh(new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, new Vector2(WIDTH - 2f * MARGIN, TOP_HEIGHT), 1f, VerticalAlignment.Top, new Vector2(0.5f, 0.5f * HEIGHT - TOP_MARGIN - 0.5f * TOP_HEIGHT + 0.5f)), 256, false)
            {
                Text = dialog.Title,
                FirstMaterial = { Diffuse = GameTemplate.DialogTitleColor }
            });
            item.addMesh(new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Left, new Vector2(WIDTH - 2f * MARGIN, HEIGHT - 2f * MARGIN - BOTTOM_HEIGHT), 1f, VerticalAlignment.Top, new Vector2(0.5f, -3.5f)), 512, false)
            {
                Text = dialog.Text
            });
            var ap = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1f, new Vector2(0.5f * WIDTH - MARGIN, -152f), HorizontalAlignment.Right), 40, false);
            
            switch (dialog.Options)
            {
                case DialogOptions.Ok:
                    ap.Text = InputManager.GetInputGlyph(InputManager.MenuInputCodes.Ok) + " " + LanguageManager.Texts["OK"];
                    break;
                case DialogOptions.OkCancel:
                    ap.Text = InputManager.GetInputGlyph(InputManager.MenuInputCodes.Ok) + " " + LanguageManager.Texts["OK"] + "  " + InputManager.GetInputGlyph(InputManager.MenuInputCodes.Cancel) + " " + LanguageManager.Texts["CANCEL"];
                    break;
            }
            item.addMesh(ap);
            addChild(item);
            dialog.OnInteraction += new Action<Dialog, DialogResult>(dialog_OnInteraction);
        }

        private void dialog_OnInteraction(Dialog arg1, DialogResult arg2)
        {
            GameTemplate.InteractionAudio.Start();
        }
    }
}
