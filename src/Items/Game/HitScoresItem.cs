/*
 * Shows floating score numbers where targets are hit. The constructor builds a fixed pool of nine
 * display slots and subscribes to the stage's target-score event. Each score event claims the next
 * slot in rotation, writes and colours the text, and places it at the hit point. DoUpdate drifts
 * each visible slot along negative Z, fades it in and then out, and hides it when its time is up,
 * so slots are reused rather than created per hit.
 */
using System;
using System.Linq;
using FiringRange2.Logic.Stage;
using Quasar;
using Quasar.Global;
using Quasar.Meshes.Text;
using Quasar.Shaders;
using Microsoft.Xna.Framework;
using FiringRange2.Logic;
using Microsoft.Xna.Framework.Graphics;

namespace FiringRange2.Items.Game
{
    class HitScoresItem : RenderItem
    {
        /// <summary>
        /// One pooled display slot: five stacked text layers under a parent item, the time the slot
        /// was shown, and the point it drifts from.
        /// </summary>
        class TextData
        {
            public TextMesh[] texts;
            public RenderItem item;
            public long showTime;
            public Vector3 startPoint;
        }

        TextData[] texts;

        /// <summary>
        /// Slot the next score will use; it wraps at nine, so a tenth score inside the display
        /// window restarts the oldest slot.
        /// </summary>
        int nextText;
        public HitScoresItem(Stage stage)
        {
            stage.OnTargetScore += new Action<Stage, Target, int, int>(stage_OnTargetScore);

            texts = new TextData[9];
            
            for (int i = 0; i < 9; i++)
            {
                texts[i] = new TextData();
                texts[i].texts = new TextMesh[5];
                texts[i].item = new RenderItem();
                texts[i].item.Visible = false;
                texts[i].showTime = 0;

                for (int j = 0; j < 5; j++)
                {
                    texts[i].texts[j] = new TextMesh(BitmapFontManager.Fonts["3DNumbers"], new TextDrawProperties(0.65f, HorizontalAlignment.Right), 50, true);
                    texts[i].texts[j].Scale = 0.025f * 0.245f;
                    texts[i].texts[j].Shader =ShaderManager.Shaders["SimpleNoZWrite"];
                    RenderItem item = new RenderItem(texts[i].texts[j]);
                    // Each layer sits 0.05 further along negative Z than the one before, so the
                    // five copies stack in depth.
                    item.Transform.Translation = new Vector3(0, 0, -0.05f * j);
                    texts[i].item.addChild(item);
                }

                addChild(texts[i].item); 
            }

        }

        void stage_OnTargetScore(Stage arg1, Target target, int score, int multiplier)
        {
            TextData textData = texts[nextText];
            nextText = (nextText + 1) % texts.Length;

            for (int i = 0; i < textData.texts.Length; i++)
            {
                TextMesh text = textData.texts[i];
                // Clearing the builder drops the previous hit's text. A zero score with multiplier
                // 1 leaves the text empty, and a zero score with multiplier 3 shows only "x3".
                text.StringBuilder.Length = 0;
                if (score != 0)
                {
                    text.StringBuilder.AppendNumber(score, AppendNumberOptions.PositiveSign | AppendNumberOptions.NumberGroup);
                }
                if (multiplier > 1)
                {
                    text.StringBuilder.Append("x");
                    text.StringBuilder.AppendNumber(multiplier);
                }

                text.Alpha = 1;
                // Layer 0 gets full colour and the other layers a fifth of it: white and grey for
                // positive scores, red and dark red for zero or negative ones.
                if (score > 0)
                {
                    if (i == 0)
                        text.Diffuse = text.Ambient = Vector3.One;
                    else
                        text.Diffuse = text.Ambient = new Vector3(0.2f, 0.2f, 0.2f);
                }
                else
                {
                    if (i == 0)
                        text.Diffuse = text.Ambient = Vector3.UnitX;
                    else
                        text.Diffuse = text.Ambient = new Vector3(0.2f, 0, 0);
                }
            }

            if (target.IsSoldier)
            {
                // Soldier hits are offset by the small- or big-target position depending on the
                // part hit, knives use the small offset, and other targets use their world
                // position.
                textData.startPoint = target.WorldPosition + (target.HitSmallTarget ? new Vector3(GameGlobals.TargetSoldier_SmallTargetPos,0) : new Vector3(GameGlobals.TargetSoldier_BigTargetPos,0)); 
            }else if(target.IsKnife)
            {
                textData.startPoint = target.WorldPosition + new Vector3(GameGlobals.TargetSoldier_SmallTargetPos, 0);
            }
            else
            {
                textData.startPoint = target.WorldPosition;
            }
            textData.item.Transform.Translation = textData.startPoint;
            textData.showTime = Timer.DefaultTimer.TotalTime;

            textData.item.Visible = true;
        }

        protected override void DoUpdate()
        {
            for (int i = 0; i < texts.Length; i++)
            {
                TextData textData = texts[i];
                if (textData.item.Visible)
                {
                    // Elapsed time since the slot was shown. Past 1500 the slot is hidden; before
                    // 750 alpha eases toward 1, and after that toward 0.
                    int time = (int)(Timer.DefaultTimer.TotalTime - textData.showTime);
                    if (time > 1500)
                    {
                        textData.item.Visible = false;
                    }
                    else
                    {
                        for (int j = 0; j < textData.texts.Length; j++)
                        {
                            if (time < 750)
                                textData.texts[j].Alpha = GameMath.Damping(textData.texts[j].Alpha, 1, 0.94f);
                            else
                                textData.texts[j].Alpha = GameMath.Damping(textData.texts[j].Alpha, 0, 0.92f);
                        }
                        // Drift grows linearly with elapsed time: at 500 the text sits 0.5 along
                        // negative Z from its start point.
                        textData.item.Transform.Translation = textData.startPoint + new Vector3(0, 0, -(float)time * 0.001f * 1);
                    }

                }
            }
            base.DoUpdate();
        }
    }
}
