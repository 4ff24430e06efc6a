/*
 * A round-end results panel. The constructor builds a fixed tree of layout areas, background
 * rectangles and text boxes once. Show fills the text from the stage's target manager, the
 * player's two weapons and the current arcade game's running score. DoUpdate then waits about a
 * second before it reveals the button prompt and reads menu input. Whether the round passed
 * decides which inputs count and which action each one means. The chosen action hides the panel
 * and is sent to OnConfirm subscribers. The item starts hidden, so Show must be called before any
 * input is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Quasar;
using Quasar.Audios;
using Quasar.GameUtils.Meshes;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Language;
using Quasar.Input;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Stage;
using static Quasar.Global.Layout2D;
using Quasar.Elements.Cameras;

namespace FiringRange2.Items.Game.HUD
{
	class RoundResultsItem : RenderItem
	{
		/// <summary>
		/// Outcome passed to OnConfirm subscribers. Continue only comes from a passed round, Exit
		/// only from a failed one, and Retry from either.
		/// </summary>
		public enum ResultAction
		{
			Continue,
			Retry,
			Exit,
		}

		/// <summary>
		/// Backing delegate for OnConfirm; it is null while nobody is subscribed.
		/// </summary>
		private Action<ResultAction> onConfirm;
		public event Action<ResultAction> OnConfirm
		{
			// Lock-free subscribe: read the current delegate, build a combined copy, and store it
			// only if the field still holds what was read, otherwise retry. Delegates are
			// immutable, so a concurrent add or remove cannot drop a handler.
			add
			{
				Action<ResultAction> oldHandler;
				Action<ResultAction> newHandler;
				do
				{
					oldHandler = onConfirm;
					newHandler = (Action<ResultAction>)Delegate.Combine(oldHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref onConfirm, newHandler, oldHandler) != oldHandler);
			}
			// Same compare-and-retry loop for unsubscribing; removing a handler that was never
			// added leaves the invocation list unchanged.
			remove
			{
				Action<ResultAction> oldHandler;
				Action<ResultAction> newHandler;
				do
				{
					oldHandler = onConfirm;
					newHandler = (Action<ResultAction>)Delegate.Remove(oldHandler, value);
				}
				while (System.Threading.Interlocked.CompareExchange(ref onConfirm, newHandler, oldHandler) != oldHandler);
			}
		}

		/// <summary>
		/// Source of every round statistic that Show reads, and of RoundPassed, which DoUpdate also
		/// uses to pick the input mapping.
		/// </summary>
		Stage stage;

		TextBoxMesh roundText;
		TextBoxMesh yourScore;
		TextBoxMesh goalScore;
		TextBoxMesh totalScore;
		TextBoxMesh shotsFired;
		TextBoxMesh reloads;
		TextBoxMesh accuracy;
		TextBoxMesh bullseyeAccuracy;
		TextBoxMesh targetsHit;
		TextBoxMesh targetsMissed;

		TextBoxMesh buttonsText;
		RenderItem buttons;

		SimpleAudio appearSound;

		/// <summary>
		/// Default-timer total time at the last Show; DoUpdate measures the prompt delay from it.
		/// </summary>
		long showTime;

		public RoundResultsItem(Stage stage)
		{
			this.stage = stage;

			/* LAYOUT */

			LayoutData m = new LayoutData(new Vector2(Camera2D.PseudoBackBufferWidth * 0.65f, Camera2D.PseudoBackBufferHeight * 0.65f));
			HUDRectangle background = new HUDRectangle(m);
			addMesh(background);

			LayoutData mi;
			// Insets the panel by 15 before splitting it, so the inner areas keep a margin from
			// the background edge.
			Layout2D.InsideBorderLayout(m, 15, out mi);

			LayoutData mil, mir;
			// Splits the inner area in two: mil later holds the button prompt, and mir holds the
			// statistics with their main detail background.
			Layout2D.VerticalFloatFixedLayout(mi, 40, 0, out mil, out mir);

			LayoutData mir_i;
			Layout2D.InsideBorderLayout(mir, 15, out mir_i);

			LayoutData mirl_top, mirl_bottom;
			// mirl_top, the fixed 80 part, receives the round title line; mirl_bottom is left for
			// the score and statistic columns.
			Layout2D.VerticalFixedFloatLayout(mir_i, 80, 0, out mirl_top, out mirl_bottom);

			LayoutData mirl_bottom_left;
			// Two cells, index 0 and 1, with a 20 gap: the left one takes the three score rows and
			// the right one the statistic list.
			Layout2D.GridLayout(mirl_bottom, 2, 1, 20, 0, out mirl_bottom_left);
			LayoutData mirl_bottom_right;
			Layout2D.GridLayout(mirl_bottom, 2, 1, 20, 1, out mirl_bottom_right);

			LayoutData mirl_bottom_left_i;
			Layout2D.InsideBorderLayout(mirl_bottom_left, 15, out mirl_bottom_left_i);
			Layout2D.InsideHorizontalBorderLayout(mirl_bottom_left_i, 10, out mirl_bottom_left_i);

			LayoutData mirl_bottom_left_l_1;
			// Three cells indexed 0 to 2, in order for your score, goal score and total score.
			Layout2D.GridLayout(mirl_bottom_left_i, 1, 3, 5, 0, out mirl_bottom_left_l_1);
			LayoutData mirl_bottom_left_l_2;
			Layout2D.GridLayout(mirl_bottom_left_i, 1, 3, 5, 1, out mirl_bottom_left_l_2);
			LayoutData mirl_bottom_left_l_3;
			Layout2D.GridLayout(mirl_bottom_left_i, 1, 3, 5, 2, out mirl_bottom_left_l_3);

			LayoutData mirl_bottom_left_l_1_t, mirl_bottom_left_l_1_b;
			// Each score row gets a fixed 30 strip (_t) for its centred title, and the rest (_b)
			// for the right-aligned value.
			Layout2D.VerticalFixedFloatLayout(mirl_bottom_left_l_1, 30, 2, out mirl_bottom_left_l_1_t, out mirl_bottom_left_l_1_b);
			LayoutData mirl_bottom_left_l_2_t, mirl_bottom_left_l_2_b;
			Layout2D.VerticalFixedFloatLayout(mirl_bottom_left_l_2, 30, 2, out mirl_bottom_left_l_2_t, out mirl_bottom_left_l_2_b);
			LayoutData mirl_bottom_left_l_3_t, mirl_bottom_left_l_3_b;
			Layout2D.VerticalFixedFloatLayout(mirl_bottom_left_l_3, 30, 2, out mirl_bottom_left_l_3_t, out mirl_bottom_left_l_3_b);

			LayoutData mirl_bottom_right_2_t, mirl_bottom_right_2_b;
			// Of the two outputs, mirl_bottom_right_2_t is the one that receives the six statistic
			// rows and the right detail background.
			Layout2D.VerticalFloatFixedLayout(mirl_bottom_right, 50, 5, out mirl_bottom_right_2_b, out mirl_bottom_right_2_t);

			LayoutData mirl_bottom_right_2_t_i;
			Layout2D.InsideBorderLayout(mirl_bottom_right_2_t, 8, out mirl_bottom_right_2_t_i);
			Layout2D.InsideHorizontalBorderLayout(mirl_bottom_right_2_t_i, 12, out mirl_bottom_right_2_t_i);

			LayoutData mirl_bottom_right_t_l_1;
			// Six cells indexed 0 to 5. Each cell holds both a centred title and a right-aligned
			// value, so the two share one line.
			Layout2D.GridLayout(mirl_bottom_right_2_t_i, 1, 6, 5, 0, out mirl_bottom_right_t_l_1);
			LayoutData mirl_bottom_right_t_l_2;
			Layout2D.GridLayout(mirl_bottom_right_2_t_i, 1, 6, 5, 1, out mirl_bottom_right_t_l_2);
			LayoutData mirl_bottom_right_t_l_3;
			Layout2D.GridLayout(mirl_bottom_right_2_t_i, 1, 6, 5, 2, out mirl_bottom_right_t_l_3);
			LayoutData mirl_bottom_right_t_l_4;
			Layout2D.GridLayout(mirl_bottom_right_2_t_i, 1, 6, 5, 3, out mirl_bottom_right_t_l_4);
			LayoutData mirl_bottom_right_t_l_5;
			Layout2D.GridLayout(mirl_bottom_right_2_t_i, 1, 6, 5, 4, out mirl_bottom_right_t_l_5);
			LayoutData mirl_bottom_right_t_l_6;
			Layout2D.GridLayout(mirl_bottom_right_2_t_i, 1, 6, 5, 5, out mirl_bottom_right_t_l_6);

			LayoutData mirl_bottom_right_b_1;
			Layout2D.GridLayout(mirl_bottom_right_2_b, 2, 1, 20, 0, out mirl_bottom_right_b_1);
			LayoutData mirl_bottom_right_b_2;
			Layout2D.GridLayout(mirl_bottom_right_2_b, 2, 1, 20, 1, out mirl_bottom_right_b_2);

			Layout2D.InsideHorizontalBorderLayout(mirl_bottom_right_b_1, 5, out mirl_bottom_right_b_1);
			Layout2D.InsideHorizontalBorderLayout(mirl_bottom_right_b_2, 5, out mirl_bottom_right_b_2);

			LayoutData mirl_bottom_right_b_1_l;
			Layout2D.GridLayout(mirl_bottom_right_b_1, 1, 2, 5, 0, out mirl_bottom_right_b_1_l);
			LayoutData mirl_bottom_right_b_1_r;
			Layout2D.GridLayout(mirl_bottom_right_b_1, 1, 2, 5, 1, out mirl_bottom_right_b_1_r);

			LayoutData mirl_bottom_right_b_2_l;
			Layout2D.GridLayout(mirl_bottom_right_b_2, 1, 2, 5, 0, out mirl_bottom_right_b_2_l);
			LayoutData mirl_bottom_right_b_2_r;
			Layout2D.GridLayout(mirl_bottom_right_b_2, 1, 2, 5, 1, out mirl_bottom_right_b_2_r);

			Layout2D.InsideHorizontalBorderLayout(mirl_bottom_right_b_1_r, 10, out mirl_bottom_right_b_1_r);
			Layout2D.InsideHorizontalBorderLayout(mirl_bottom_right_b_2_r, 10, out mirl_bottom_right_b_2_r);

			// Three detail rectangles: one behind the whole statistics side and one behind each
			// column.
			HUDDetailRectangle detailBackgroundMain = new HUDDetailRectangle(mir);
			addMesh(detailBackgroundMain);

			HUDDetailRectangle detailBackgroundLeft = new HUDDetailRectangle(mirl_bottom_left);
			addMesh(detailBackgroundLeft);

			HUDDetailRectangle detailBackgroundRight = new HUDDetailRectangle(mirl_bottom_right_2_t);
			addMesh(detailBackgroundRight);

			// Placeholder text only; Show rebuilds it with the round number and the result.
			roundText = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, mirl_top, 1, VerticalAlignment.Middle), 50, true);
			roundText.Text = "ROUND";
			addMesh(roundText);

			// Titles are translated once here and never change. Value boxes are kept in fields so
			// Show can rewrite them.
			TextBoxMesh yourScoreTitle = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, mirl_bottom_left_l_1_t, 0.5f, VerticalAlignment.Middle), 50, false);
			yourScoreTitle.Text = LanguageExtender.Translate("YOUR_SCORE");
			yourScoreTitle.Diffuse = GameTemplate.TitleColor;
			addMesh(yourScoreTitle);
			yourScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Right, mirl_bottom_left_l_1_b, 0.75f, VerticalAlignment.Middle), 50, true);
			addMesh(yourScore);

			TextBoxMesh goalScoreTitle = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, mirl_bottom_left_l_2_t, 0.5f, VerticalAlignment.Middle), 50, false);
			goalScoreTitle.Text = LanguageExtender.Translate("GOAL_SCORE");
			goalScoreTitle.Diffuse = GameTemplate.TitleColor;
			addMesh(goalScoreTitle);
			goalScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Right, mirl_bottom_left_l_2_b, 0.75f, VerticalAlignment.Middle), 50, true);
			addMesh(goalScore);

			TextBoxMesh totalScoreTitle = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, mirl_bottom_left_l_3_t, 0.5f, VerticalAlignment.Middle), 50, false);
			totalScoreTitle.Text = LanguageExtender.Translate("TOTAL_SCORE_CAPS");
			totalScoreTitle.Diffuse = GameTemplate.TitleColor;
			addMesh(totalScoreTitle);
			totalScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Right, mirl_bottom_left_l_3_b, 0.75f, VerticalAlignment.Middle), 50, true);
			addMesh(totalScore);

			TextBoxMesh shotsFiredTitle = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Center, mirl_bottom_right_t_l_1, 1, VerticalAlignment.Top), 50, false);
			shotsFiredTitle.Text = LanguageExtender.Translate("SHOTS_FIRED");
			shotsFiredTitle.Diffuse = GameTemplate.TitleColor;
			addMesh(shotsFiredTitle);
			TextBoxMesh reloadsTitle = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Center, mirl_bottom_right_t_l_2, 1, VerticalAlignment.Top), 50, false);
			reloadsTitle.Text = LanguageExtender.Translate("RELOADS");
			reloadsTitle.Diffuse = GameTemplate.TitleColor;
			addMesh(reloadsTitle);
			TextBoxMesh accuracyTitle = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Center, mirl_bottom_right_t_l_3, 1, VerticalAlignment.Top), 50, false);
			accuracyTitle.Text = LanguageExtender.Translate("ACCURACY");
			accuracyTitle.Diffuse = GameTemplate.TitleColor;
			addMesh(accuracyTitle);
			TextBoxMesh bullseyeAccuracyTitle = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Center, mirl_bottom_right_t_l_4, 1, VerticalAlignment.Top), 50, false);
			bullseyeAccuracyTitle.Text = LanguageExtender.Translate("BULLSEYE_ACCURACY");
			bullseyeAccuracyTitle.Diffuse = GameTemplate.TitleColor;
			addMesh(bullseyeAccuracyTitle);
			TextBoxMesh targetsHitTitle = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Center, mirl_bottom_right_t_l_5, 1, VerticalAlignment.Top), 50, false);
			targetsHitTitle.Text = LanguageExtender.Translate("TARGETS_HIT");
			targetsHitTitle.Diffuse = GameTemplate.TitleColor;
			addMesh(targetsHitTitle);
			TextBoxMesh targetsMissedTitle = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Center, mirl_bottom_right_t_l_6, 1, VerticalAlignment.Top), 50, false);
			targetsMissedTitle.Text = LanguageExtender.Translate("TARGETS_MISSED");
			targetsMissedTitle.Diffuse = GameTemplate.TitleColor;
			addMesh(targetsMissedTitle);

			// Values read "0" until the first Show overwrites them.
			shotsFired = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, mirl_bottom_right_t_l_1, 1, VerticalAlignment.Top), 50, true);
			shotsFired.Text = "0";
			addMesh(shotsFired);
			reloads = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, mirl_bottom_right_t_l_2, 1, VerticalAlignment.Top), 50, true);
			reloads.Text = "0";
			addMesh(reloads);
			accuracy = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, mirl_bottom_right_t_l_3, 1, VerticalAlignment.Top), 50, true);
			accuracy.Text = "0";
			addMesh(accuracy);
			bullseyeAccuracy = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, mirl_bottom_right_t_l_4, 1, VerticalAlignment.Top), 50, true);
			bullseyeAccuracy.Text = "0";
			addMesh(bullseyeAccuracy);
			targetsHit = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, mirl_bottom_right_t_l_5, 1, VerticalAlignment.Top), 50, true);
			targetsHit.Text = "0";
			addMesh(targetsHit);
			targetsMissed = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, mirl_bottom_right_t_l_6, 1, VerticalAlignment.Top), 50, true);
			targetsMissed.Text = "0";
			addMesh(targetsMissed);



			// The prompt is wrapped in its own child item so DoUpdate can reveal it apart from the
			// panel after the delay.
			buttonsText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, mil, 1, VerticalAlignment.Middle), 50, true);
			buttons = new RenderItem(buttonsText);
			buttons.Visible = false;
			addChild(buttons);
			// The whole panel stays hidden until Show, and DoUpdate reads input only while it is
			// visible.
			Visible = false;



			appearSound = new SimpleAudio(SoundEffectManager.SoundEffects["WindowAppearSound"]);
		}

		/// <summary>
		/// Each call replays the appear sound, re-reads every statistic, restarts the prompt delay
		/// and hides the prompt again. Calling it a second time refreshes the panel rather than
		/// stacking anything.
		/// </summary>
		public void Show()
		{
			appearSound.Start();

			Visible = true;

			// Clearing Length reuses the existing builder instead of assigning a new string. Every
			// value below follows this clear-then-append pattern.
			roundText.StringBuilder.Length = 0;
			roundText.StringBuilder.Append(LanguageExtender.Translate("ROUND"));
			roundText.StringBuilder.Append(" ");
			// CurrentRound is shown one higher, so a CurrentRound of 0 appears as round 1.
			roundText.StringBuilder.AppendNumber(stage.TargetManager.CurrentRound + 1);
			roundText.StringBuilder.Append(" ");
			if(stage.TargetManager.RoundPassed)
			{
				roundText.StringBuilder.Append(LanguageExtender.Translate("COMPLETED"));
			}
			else
			{
				roundText.StringBuilder.Append(LanguageExtender.Translate("FAILED"));
			}

			yourScore.StringBuilder.Length = 0;
			yourScore.StringBuilder.AppendNumber(stage.TargetManager.RoundScore, AppendNumberOptions.Comma);

			goalScore.StringBuilder.Length = 0;
			goalScore.StringBuilder.AppendNumber(stage.TargetManager.RoundTargetScore, AppendNumberOptions.Comma);

			// Precondition: the current game must be ArcadeGameData. Otherwise agd is null and the
			// next line throws.
			ArcadeGameData agd = GameManager.CurrentGame as ArcadeGameData;

			// The total is the score carried by the arcade game plus this round's score, with the
			// round's share not yet added to agd. For example, 12000 + 3500 shows as 15,500.
			long tScore = agd.Score + stage.TargetManager.RoundScore;
			totalScore.StringBuilder.Length = 0;
			totalScore.StringBuilder.AppendNumber(tScore, AppendNumberOptions.Comma);

			int sFired = stage.TargetManager.ShotsFired;
			shotsFired.StringBuilder.Length = 0;
			shotsFired.StringBuilder.AppendNumber(sFired, AppendNumberOptions.Comma);
			reloads.StringBuilder.Length = 0;
			// Shows reloads summed over the primary and secondary weapons.
			reloads.StringBuilder.AppendNumber(stage.Player.PrimaryWeapon.Reloads + stage.Player.SecondaryWeapon.Reloads);
			// With no shots fired both ratios would divide by zero, so dashes are shown instead.
			if(sFired == 0)
			{
				accuracy.Text = "--%";
				bullseyeAccuracy.Text = "--%";
			}
			else
			{
				// Hit ratio over shots, shown as a percentage with one decimal place; 7 hits from
				// 8 shots gives 0.875, shown as 87.5.
				float acc = (float)stage.TargetManager.TargetsHit / (float)sFired;
				accuracy.StringBuilder.Length = 0;
				accuracy.StringBuilder.AppendNumber(acc*100f,1);
				accuracy.StringBuilder.Append("%");

				// Bullseyes are also divided by all shots fired, not by hits, so 2 bullseyes from
				// 8 shots shows 25.
				float bAcc = (float)stage.TargetManager.BullseyeHits / (float)sFired;
				bullseyeAccuracy.StringBuilder.Length = 0;
				bullseyeAccuracy.StringBuilder.AppendNumber(bAcc*100f,1);
				bullseyeAccuracy.StringBuilder.Append("%");
			}
			targetsHit.StringBuilder.Length = 0;
			targetsHit.StringBuilder.AppendNumber(stage.TargetManager.TargetsHit);
			targetsMissed.StringBuilder.Length = 0;
			targetsMissed.StringBuilder.AppendNumber(stage.TargetManager.TargetsMissed);

			// The prompt must match DoUpdate's mapping. A passed round uses Interact for OK
			// (Continue) and Secondary for Retry; a failed round uses Interact for Retry and
			// Cancel for Exit.
			if(stage.TargetManager.RoundPassed)
			{
				buttonsText.StringBuilder.Length = 0;
				buttonsText.StringBuilder.Append(InputManager.GetInputGlyph(InputManager.MenuInputCodes.Interact));
				buttonsText.StringBuilder.Append(" ");
				buttonsText.StringBuilder.Append(LanguageExtender.Translate("OK"));
				buttonsText.StringBuilder.Append(" ");
				buttonsText.StringBuilder.Append(InputManager.GetInputGlyph(InputManager.MenuInputCodes.Secondary));
				buttonsText.StringBuilder.Append(" ");
				buttonsText.StringBuilder.Append(LanguageExtender.Translate("RETRY"));
			}
			else
			{
				buttonsText.StringBuilder.Length = 0;
				buttonsText.StringBuilder.Append(InputManager.GetInputGlyph(InputManager.MenuInputCodes.Interact));
				buttonsText.StringBuilder.Append(" ");
				buttonsText.StringBuilder.Append(LanguageExtender.Translate("RETRY"));
				buttonsText.StringBuilder.Append(" ");
				buttonsText.StringBuilder.Append(InputManager.GetInputGlyph(InputManager.MenuInputCodes.Cancel));
				buttonsText.StringBuilder.Append(" ");
				buttonsText.StringBuilder.Append(LanguageExtender.Translate("EXIT"));
			}

			// Starts the delay that DoUpdate measures before it shows the prompt and accepts
			// input.
			showTime = Timer.DefaultTimer.TotalTime;
			buttons.Visible = false;
		}

		/// <summary>
		/// Hides the panel before notifying, so a handler that calls Show again leaves the panel
		/// visible. Hiding also stops DoUpdate from reading input again on later frames.
		/// </summary>
		private void Close(ResultAction action)
		{
			Visible = false;

			// Nobody may be subscribed, in which case the chosen action is simply dropped.
			if(onConfirm!=null)
			{
				onConfirm(action);
			}
		}

		/// <summary>
		/// Input counts only while visible and once more than 1000 units of the default timer have
		/// passed since Show. From then on the prompt is shown each frame. Interact is checked
		/// first, so it wins if it is pressed in the same frame as the other input. The base update
		/// always runs last.
		/// </summary>
		protected override void DoUpdate()
		{
			if(Visible && Timer.DefaultTimer.TimeSince(showTime)>1000)
			{
				buttons.Visible = true;

				if(stage.TargetManager.RoundPassed)
				{
					if(InputManager.MenuInteract())
					{
						Close(ResultAction.Continue);
					}
					else if(InputManager.MenuSecondary())
					{
						Close(ResultAction.Retry);
					}
				}
				else
				{
					if(InputManager.MenuInteract())
					{
						Close(ResultAction.Retry);
					}
					else if(InputManager.MenuCancel())
					{
						Close(ResultAction.Exit);
					}
				}
			}

			base.DoUpdate();
		}

		/// <summary>
		/// The null check and reset make a second Dispose skip the sound and still run the base
		/// dispose.
		/// </summary>
		public override void Dispose()
		{
			if(appearSound != null)
			{
				appearSound.Dispose();
				appearSound = null;
			}

			base.Dispose();
		}
	}
}
