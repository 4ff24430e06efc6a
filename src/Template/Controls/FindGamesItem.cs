using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Quasar;
using Quasar.Meshes;
using Quasar.GameUtils.Meshes;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes.Text;
using Quasar.Textures;
using Quasar.GUI.Controls.GroupControls;
using Microsoft.Xna.Framework;
using Quasar.Elements;
using Quasar.GameUtils.Template;
using Quasar.Input;
using Quasar.Elements.Cameras;
using Quasar.GUI.Controls;
using FiringRange2.Logic;
using FiringRange2.Logic.Stage;
using Quasar.GUI.Elements;
using Quasar.GameUtils.Network;
using Quasar.Language;
using FiringRange2.Template.Controls;
using Quasar.Global;

#if XBOX 
using Microsoft.Xna.Framework.GamerServices;
#endif

namespace FiringRange2.Template.Controls
{
    class FindGamesItem : Quasar.RenderItem
    {
        FindGames findGames;

        Quasar.RenderItem statusItem;
        Quasar.Meshes.Text.TextMesh statusText;

        Quasar.RenderItem foundGamesItem;

        List<FoundGameDetailsItem> foundGames = new List<FoundGameDetailsItem>(FindGames.MAX_LOBBIES);

        public FindGamesItem(FindGames findGames)
        {
            this.findGames = findGames;

            var layout = new Quasar.Global.Layout2D.LayoutData(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.25f + GameTemplate.Instance.GetButtonSize(null).X * 0.125f, -Camera2D.PseudoBackBufferWidth * 0.025f), new Vector2(GameTemplate.Instance.GetButtonSize(null).X * 1.25f, Camera2D.PseudoBackBufferHeight * 0.45f - 10f));
            Quasar.Global.Layout2D.InsideHorizontalBorderLayout(layout, 16f, out layout);
            foundGamesItem = new RenderItem();
            for (int j = 0; j < FindGames.MAX_LOBBIES; j++)
            {
                Quasar.Global.Layout2D.LayoutData layout2;
                Quasar.Global.Layout2D.GridLayout(layout, 1, FindGames.MAX_LOBBIES, 0f, j, out layout2);
                FoundGameDetailsItem game = new FoundGameDetailsItem(layout2);
                foundGames.Add(game);
                foundGamesItem.addChild(game);
            }

            foundGamesItem.Visible = false;
            base.addChild(foundGamesItem);

            statusText = new TextMesh(GameTemplate.TitleFont, new TextDrawProperties(HorizontalAlignment.Center), FindGames.MAX_LOBBIES * 8, false);
            statusItem = new RenderItem(statusText);
            statusText.Diffuse = GameTemplate.TitleColor;
            base.addChild(statusItem);

            findGames.OnMove += new Action<FindGames>(challengeList_OnMove);
            findGames.OnNewResults += OnNewResults;

            findGames.OnSelected += findGames_OnSelected;
        }

        void findGames_OnSelected(IAvailableSession obj)
        {
            GameTemplate.InteractionAudio.Start();
        }

        private void OnNewResults(FindGames findGames)
        {
            UpdateData();
        }


        void challengeList_OnMove(FindGames obj)
        {
            GameTemplate.MoveAudio.Start();

            UpdateData();
        }

        void UpdateData()
        {
            List<IAvailableSession> results = findGames.GetEntries();

            int i = 0;
            for (i = 0; i < results.Count; i++)
            {
                foundGames[i].SetResult(findGames.BaseIndex + i, results[i], findGames.BaseIndex + i == findGames.SelectedIndex);
            }
            for (; i < foundGames.Count; i++)
            {
                foundGames[i].Hide();
            }
        }
        
        protected override void DoUpdate()
        {
            switch (findGames.State)
            {
                case FindGames.FindGamesState.Finding:
                    foundGamesItem.Visible = false;
                    statusText.Text = LanguageExtender.Translate("SEARCHING");
                    statusItem.Visible = true;
                    break;
                case FindGames.FindGamesState.Found:
                    foundGamesItem.Visible = true;
                    statusItem.Visible = false;
                    break;
                case FindGames.FindGamesState.NotFound:
                    foundGamesItem.Visible = false;
                    statusText.Text = LanguageExtender.Translate("NOT_FOUND");
                    statusItem.Visible = true;
                    break;
                case FindGames.FindGamesState.Joining:
                    foundGamesItem.Visible = false;
                    statusText.Text = LanguageExtender.Translate("JOINING_GAME");
                    statusItem.Visible = true;
                    break;
                case FindGames.FindGamesState.ErrorJoining:
                    foundGamesItem.Visible = false;
                    statusText.Text = LanguageExtender.Translate("ERROR_JOINING");
                    statusItem.Visible = true;
                    break;
            }

            base.DoUpdate();
        }

        public class FoundGameDetailsItem : RenderItem
        {
            Quasar.Meshes.Text.TextBoxMesh host;
            Quasar.Meshes.Text.TextBoxMesh rankText;
            Quasar.Meshes.Sized2DRectangleMesh weaponIcon;

            Quasar.Meshes.Sized2DRectangleMesh bg;

            public FoundGameDetailsItem(Quasar.Global.Layout2D.LayoutData layout)
            {
                bg = new Quasar.Meshes.Sized2DRectangleMesh(layout, Vector3.One);
                addMesh(bg);

                Quasar.Global.Layout2D.InsideHorizontalBorderLayout(layout, 20f, out layout);
                
                Quasar.Global.Layout2D.LayoutData weaponIconPosition;
                Quasar.Global.Layout2D.LayoutData textBoxPosition;

                Quasar.Global.Layout2D.HorizontalFloatFixedLayout(layout, 2f * layout.size.Y, 10f, out weaponIconPosition, out textBoxPosition);
                Quasar.Global.Layout2D.KeepAspectRatio(weaponIconPosition, 1.5f, out weaponIconPosition);

                Quasar.Global.Layout2D.InsideBorderLayout(weaponIconPosition, 3f, out weaponIconPosition);
                
                host = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, textBoxPosition, 1f, VerticalAlignment.Center), 96, true);
                host.Offset += new Vector2(0f, -2f);
                addMesh(host);

                rankText = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, textBoxPosition, 1f, VerticalAlignment.Center), 64, true);
                rankText.Offset += new Vector2(0f, -2f);
                addMesh(rankText);

                weaponIcon = new Sized2DRectangleMesh(weaponIconPosition, TextureManager.Textures["Weapon_Pistol"]);
                addMesh(weaponIcon);
            }

            public void SetResult(int index, IAvailableSession data, bool isSelected)
            {
                Visible = true;

                host.StringBuilder.Length = 0;
                host.StringBuilder.AppendNumber((float)(index + 1), 2, AppendNumberOptions.KeepNonSignificantZeroOnLeft);
                host.StringBuilder.Append(".");
                host.StringBuilder.Append(data.HostGamertag.ToUpper());

                int rank = (int)data.SessionProperties[2].Value;
                int cur = data.CurrentGamerCount;
                int open = data.OpenPublicGamerSlots;
                int public2 = data.OpenPrivateGamerSlots;
                weaponIcon.Diffuse = host.Diffuse = rankText.Diffuse = isSelected ? Vector3.Zero : Vector3.One;
                bg.Alpha = isSelected ? 0.75f : 0.5f;
                bg.Diffuse = isSelected ? GameTemplate.TitleColor : Vector3.Zero;

                rankText.StringBuilder.Length = 0;
                rankText.StringBuilder.Append(LanguageExtender.Translate("RANK"));
                rankText.StringBuilder.Append(" ");
                rankText.StringBuilder.AppendNumber(rank);

                Logic.Stage.Weapon.WeaponTypes weaponType = (Weapon.WeaponTypes)data.SessionProperties[1].Value;

                weaponIcon.Texture = TextureManager.Textures["Weapon_" + SkinManager.GetWeaponCategoryText(weaponType)];
            }

            public void Hide()
            {
                Visible = false;
            }
        }
    }
}
