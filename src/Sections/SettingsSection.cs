/*
 * Settings menu screen for volumes, vibration, P2P scores, look sensitivity and axis inversion. It
 * seeds each selector from the current config. Volume changes take effect at once through OnChange
 * handlers. The other values reach Player, Gamepad and GameScoreManager only in Apply, which then
 * saves the config. All three OnCancel handlers and every selector's interaction handler call
 * GoBack, which applies and saves before switching to the main menu.
 */
using System;
using Quasar.GameUtils.Sections;
using Quasar.GUI;
using Quasar.Audios;
using Quasar.GameUtils.Audio;
using Quasar.Language;
using Quasar.GUI.Controls;
using FiringRange2.Template.Controls;
using Quasar.Input;
using FiringRange2.Logic.Stage;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Game;
using Quasar.Global;
using FiringRange2.Scores;
using Microsoft.Xna.Framework;
using FiringRange2.Config;

namespace FiringRange2.Sections
{
    class SettingsSection: GUISection
    {
        /// <summary>
        /// Settings screen id.
        /// </summary>
        public const int StateID = ExtendedGameState.Settings;

        /// <summary>
        /// Read back in Apply to write the chosen values.
        /// </summary>
        Selector audioSelector;
        Selector musicSelector;
        Selector vibrationSelector;
        Selector p2pSelector;
        Selector sensitivitySelector;
        Selector invertVerticalSelector;
        Selector invertHorizontalSelector;

        public SettingsSection(): base((int)Sections.Settings, new Layout("", LanguageManager.Texts["SETTINGS_TITLE"], FiringRange2.Template.ExtendedGameTemplate.Template))
        {
            var group = new Group(Layout);
            group.SetId("MainMenuGroup");

            // The last argument is true for the on/off selectors and false for the multi-step
            // ones.
            audioSelector = Layout.AddSelector(group, "Audio", "AUDIO_VOLUME".Translate(), false);
            musicSelector = Layout.AddSelector(group, "Music", "MUSIC_VOLUME_CAPS".Translate(), false);
            vibrationSelector = Layout.AddSelector(group, "Vibration", "VIBRATION_CAPS".Translate(), true);
            p2pSelector = Layout.AddSelector(group, "P2P", "P2P_SCORES_CAPS".Translate(), true);
            sensitivitySelector = Layout.AddSelector(group, "Sensitivity", "SENSITIVITY".Translate(), false);
            invertVerticalSelector = Layout.AddSelector(group, "InvertVertical", "INVERT_VERTICAL_AXIS".Translate(), true);
            invertHorizontalSelector = Layout.AddSelector(group, "InvertHorizontal", "INVERT_HORIZONTAL_AXIS".Translate(), true);
            
            // The explicit delegate type picks the Group overload among the three OnCancel
            // methods.
            group.OnCancel += new Func<Group, Microsoft.Xna.Framework.PlayerIndex, bool>(OnCancel);
            Layout.AddControl(group);

            // Each Fill method adds a selector's options before setting CurrentOption, so the
            // index it sets exists.
            FillVolumes();
            FillVibration();
            FillP2P();
            FillSensitivity();
            Layout.OnCancel += OnCancel;

            var instructions = new ButtonInstructions(Layout);
            instructions.AddInstructions(InputManager.MenuInputCodes.Ok, "OK".Translate());
            instructions.AddInstructions(InputManager.MenuInputCodes.Cancel, "BACK".Translate());
            Layout.AddControl(instructions);

            Layout.AddControl(new GlobalStats(Layout));
        }

        /// <summary>
        /// Applies and saves the current choices before switching to the graphics section.
        /// </summary>
        void OnGraphicsClick(Button arg1, Microsoft.Xna.Framework.PlayerIndex arg2)
        {
            Apply();
            Quasar.GameUtils.Game.BaseGame.Instance.NextGameSectionId = (int)Sections.Graphics;
        }

        void FillVibration()
        {
            // Pressing OK on a selector leaves the screen, the same as cancelling.
            vibrationSelector.OnInteraction += OnCancel;
            vibrationSelector.addOption(0, LanguageManager.Texts["OFF"]);
            vibrationSelector.addOption(1, LanguageManager.Texts["ON"]);
            vibrationSelector.CurrentOption = GameConfig.VibrationEnabled ? 1 : 0;
            vibrationSelector.OnChange += new Selector.SelectorHandler(OnVibrationChange);
        }

        void FillP2P()
        {
            p2pSelector.OnInteraction += OnCancel;
            p2pSelector.addOption(0, LanguageManager.Texts["OFF"]);
            p2pSelector.addOption(1, LanguageManager.Texts["ON"]);
            // Unlike vibration, this selector has no change handler, so the choice only takes
            // effect in Apply.
            p2pSelector.CurrentOption = GameConfig.P2PEnabled ? 1 : 0;
        }

        void FillSensitivity()
        {
            // There are 11 options with indices 0 to 10, labelled 1 to 11, and Apply uses index
            // times 0.1. For example, the label 6 is index 5, which gives a sensitivity of 0.5.
            for (int i = 0; i <= 10; i++)
            {
                sensitivitySelector.addOption(i, (i + 1).ToString());
            }

            sensitivitySelector.OnInteraction += OnCancel;
            // Rounding maps the stored value to the nearest index; for example, a sensitivity of
            // 0.47 gives index 5, shown as 6.
            sensitivitySelector.CurrentOption = (int)System.Math.Round(Player.Sensitivity * 10);

            invertHorizontalSelector.OnInteraction += OnCancel;
            invertVerticalSelector.OnInteraction += OnCancel;

            invertHorizontalSelector.addOption(0, LanguageManager.Texts["OFF"]);
            invertHorizontalSelector.addOption(1, LanguageManager.Texts["ON"]);

            invertVerticalSelector.addOption(0, LanguageManager.Texts["OFF"]);
            invertVerticalSelector.addOption(1, LanguageManager.Texts["ON"]);

            invertHorizontalSelector.CurrentOption = GameConfig.InvertHorizontal ? 1 : 0;
            invertVerticalSelector.CurrentOption = GameConfig.InvertVertical ? 1 : 0;
        }

        void OnVibrationChange(Selector selectorChanged, int selection, string value)
        {
            // Switching vibration on gives a short test rumble (0.4, 0.4, 333) on the single
            // registered pad. With no players or with several players, nothing happens, and
            // switching off never rumbles.
            if (selection == 1 && InputManager.PlayerIndices.Count == 1)
            {
                Gamepad.Instance(InputManager.PlayerIndices[0]).vibrateFor(0.4f, 0.4f, 333);
            }
        }

        void FillVolumes()
        {
            audioSelector.OnInteraction += new Action<Button, Microsoft.Xna.Framework.PlayerIndex>(OnCancel);
            musicSelector.OnInteraction += new Action<Button, Microsoft.Xna.Framework.PlayerIndex>(OnCancel);

            // Index i is labelled i*10 percent, and the setters use index times 0.1 as the volume.
            for (int i = 0; i <= 10; i++)
            {
                audioSelector.addOption(i, (i * 10).ToString() + "%");
                musicSelector.addOption(i, (i * 10).ToString() + "%");
            }

            // Math.Round rounds halves to even, so a volume of 0.75 gives 7.5, which rounds to
            // index 8.
            audioSelector.CurrentOption = (int)System.Math.Round(Quasar.Audio.SoundVolume * 10);
            musicSelector.CurrentOption = (int)System.Math.Round(Quasar.Audio.MusicVolume * 10);

            audioSelector.OnChange += new Selector.SelectorHandler(SetAudioVolume);
            musicSelector.OnChange += new Selector.SelectorHandler(SetMusicVolume);
        }

        void SetAudioVolume(Selector selectorChanged, int selection, string value)
        {
            Quasar.Audio.SoundVolume = selection * 0.1f;
        }

        void SetMusicVolume(Selector selectorChanged, int selection, string value)
        {
            Quasar.Audio.MusicVolume = selection * 0.1f;
            // Music volume also has to be pushed to the jukebox; sound volume only sets the
            // property.
            XACTJukebox.Instance.UpdateVolume();
        }

        void OnCancel(Button buttonPressed, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            GoBack();
        }

        /// <summary>
        /// Group overload of OnCancel; like the layout overload, it calls GoBack and returns true.
        /// </summary>
        bool OnCancel(Quasar.GUI.Controls.Group g, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            GoBack();
            return true;
        }

        bool OnCancel(Layout layout, Microsoft.Xna.Framework.PlayerIndex whoPressed)
        {
            GoBack();
            return true;
        }

        void Apply()
        {
            // Vibration, P2P, sensitivity and inversion are written only here, whereas the volumes
            // were already set when their selectors changed.
            Gamepad.VibrationEnabled = vibrationSelector.CurrentOption == 1;
            GameScoreManager.EnableP2P = p2pSelector.CurrentOption == 1;
            // Index 10 gives a sensitivity of 1.0.
            Player.Sensitivity = sensitivitySelector.CurrentOption * 0.1f;
            Player.InvertVertical = invertVerticalSelector.CurrentOption == 1;
            Player.InvertHorizontal = invertHorizontalSelector.CurrentOption == 1;

            // Saved after every value has been written.
            GameConfig.SaveConfig();
        }

        void GoBack()
        {
            Apply();

            // Apply runs before the section switch, so leaving the screen keeps the choices.
            Quasar.GameUtils.Game.BaseGame.Instance.NextGameSectionId = (int)Sections.MainMenu;
        }

        public override void MainLoop()
        {
            // Presence is set on every main loop pass while this screen runs.
            Quasar.GameUtils.Player.Player.SetPresence(GamerPresenceMode.Menu_SettingsOptions);
            base.MainLoop();
        }
    }
}
