/*
 * Draws the multiplayer lobby panel: a status or countdown line above two player cards, each
 * showing a gamertag, rank points and a rendered weapon-skin preview. The constructor builds the
 * layout once. DoUpdate acts only when the persistent data is in multiplayer mode: it fetches
 * gamers from the Lobby by slot, gives each card the own or opponent data depending on whether
 * that gamer is local, and rewrites the status text from the countdown or session state. Each card
 * owns an offscreen antialiased render pass whose target textures its icon, and it releases that
 * pass in Dispose.
 */
namespace FiringRange2.Template.Controls
{
    using System;
    using System.Collections.Generic;
    using FiringRange2.Logic.Mode.Arcade;
    using FiringRange2.Logic.Mode.Arcade.Multiplayer;
    using FiringRange2.Scenes;
    using Microsoft.Xna.Framework;
    using Quasar;
    using Quasar.Global;
    using Quasar.GameUtils.Meshes;
    using Quasar.GameUtils.Network;
    using Quasar.GameUtils.Template;
    using Quasar.Language;
    using Quasar.Meshes;
    using Quasar.Meshes.Text;
    using Quasar.Render;
    using Quasar.Render.Passes;
    using Quasar.Elements.Cameras;

    internal class LobbyItem : RenderItem
    {
        private Lobby lobby;
        private List<LobbyPlayerItem> playerItems = new List<LobbyPlayerItem>(12);

        private RenderItem countdownItem;
        private TextBoxMesh countdownText;

        public LobbyItem(Lobby lobby)
        {
            this.lobby = lobby;

            // The panel sits 5% of the pseudo back-buffer height above centre. It is 30% of that
            // width plus one button's width wide and 65% of the height tall.
            Layout2D.LayoutData layout = new Layout2D.LayoutData(
                                    new Vector2(0, -Camera2D.PseudoBackBufferHeight * 0.05f),
                                    new Vector2(Camera2D.PseudoBackBufferWidth * 0.3f + GameTemplate.Instance.GetButtonSize(null).X,
                                                Camera2D.PseudoBackBufferHeight * 0.65f));

            Layout2D.LayoutData inner;
            Layout2D.InsideBorderLayout(layout, 0, out inner);
            Layout2D.LayoutData p2sLayout, countdownLayout;
            // Splits the inner area into the countdown row and the player-card area, using a size
            // of 70 and no gap.
            Layout2D.VerticalFloatFixedLayout(inner, 70, 0, out countdownLayout, out p2sLayout);

            // Two cards share a two-column grid with a gap of 12, and slot 1 becomes the
            // right-aligned card. Both stay hidden until DoUpdate finds a gamer for them.
            for (int i = 0; i < 2; ++i)
            {
                Layout2D.LayoutData itemLayout;
                Layout2D.GridLayout(p2sLayout, 2, 1, 12, i, out itemLayout);
                LobbyPlayerItem item = new LobbyPlayerItem(itemLayout, i);
                item.Visible = false;
                base.addChild(item);
                playerItems.Add(item);
            }

            countdownText = new TextBoxMesh(GameTemplate.TitleFont,
                                            new TextBoxDrawProperties(Quasar.Meshes.Text.HorizontalAlignment.Center,
                                                                      countdownLayout,
                                                                      1.0f,
                                                                      Quasar.Meshes.Text.VerticalAlignment.Middle), 64, true);
            countdownText.Diffuse = GameTemplate.TitleColor;
            countdownItem = new RenderItem(countdownText);
            base.addChild(countdownItem);
        }

        protected override void DoUpdate()
        {
            ArcadePersistentGameData gameData = Quasar.GameUtils.Logic.Mode.GameManager.PersistentData as ArcadePersistentGameData;

            if (gameData.IsMultiplayer)
            {
                int playerCount = gameData.Multiplayer.PlayerNumber;

                int i = 0;
                for (; i < playerCount; ++i)
                {
                    INetworkGamer gamer = lobby.GetGamer(i);

                    if (gamer != null)
                    {
                        playerItems[i].Visible = true;
                        // A local gamer gets the local player's data, and anyone else gets the
                        // opponent's.
                        playerItems[i].SetPlayer(gamer, gamer.IsLocal ? gameData.Multiplayer.OwnData : gameData.Multiplayer.OpponentData);
                    }
                    else
                    {
                        playerItems[i].Visible = false;
                    }

                    if (i >= 12)
                    {
                        break;
                    }
                }

                // Continues from where the first loop stopped, hiding any card beyond the player
                // count.
                for (; i < 2; ++i)
                {
                    playerItems[i].Visible = false;
                }

                if (lobby.IsOnCountdown)
                {
                    countdownItem.Visible = true;
                    // Clearing the builder's length and appending rebuilds the countdown text in
                    // place each frame.
                    countdownText.StringBuilder.Length = 0;
                    countdownText.StringBuilder.Append("STAGE_BEGINS_IN".Translate());
                    countdownText.StringBuilder.Append(" ");
                    // Adding 999 before dividing by 1000 rounds a partial thousand up under
                    // integer division, so 1500 shows 2, 1000 shows 1, and Math.Max keeps 0
                    // showing 1.
                    countdownText.StringBuilder.AppendNumber(Math.Max(1, (lobby.CountdownTimeLeft + 999) / 1000));
                }
                else
                {
                    if (gameData.Multiplayer.SessionState == SessionState.Lobby)
                    {
                        countdownItem.Visible = true;

                        // A lone player is waiting for someone to join, while two players are
                        // waiting to ready up.
                        if (gameData.Multiplayer.PlayerNumber == 1)
                        {
                            countdownText.Text = "WAITING_FOR_PLAYERS_TO_JOIN".Translate();
                        }
                        else
                        {
                            countdownText.Text = "WAITING_FOR_PLAYERS_TO_READY".Translate();
                        }
                    }
                    else
                    {
                        // Outside the lobby state with no countdown, only the text changes, and
                        // the item's visibility stays as it was.
                        countdownText.Text = "WAITING_FOR_STAGE_END".Translate();
                    }
                }
            }

            // Runs every frame, multiplayer or not, so the children keep updating.
            base.DoUpdate();
        }

        private class LobbyPlayerItem : RenderItem
        {
            private Sized2DRectangleMesh icon;

            private TextBoxMesh rank;
            private TextBoxMesh name;

            private AntialiasRenderPass renderPass;
            private WeaponSkinScene weaponSkinScene;

            public LobbyPlayerItem(Layout2D.LayoutData layout, int index)
            {
                // Slot 1 right-aligns its text, and slot 0 left-aligns it.
                bool isRight = index == 1;

                // A 512 by 512 pass with a factor of 4 that clears colour to transparent and
                // clears depth on each render, so the skin preview has no background on the card.
                renderPass = new AntialiasRenderPass(new Vector2(512, 512), 4);
                renderPass.BackgroundColor = new Color(0, 0, 0, 0);
                renderPass.MustClearColor = true;
                renderPass.MustClearDepth = true;

                HUDDetailRectangle rect = new HUDDetailRectangle(layout);
                addMesh(rect);

                // The detail rectangle uses the full area, while the text and icon sit inside a
                // border of 10.
                Layout2D.InsideBorderLayout(layout, 10, out layout);

                Layout2D.LayoutData nameLayout, rankLayout, iconLayout;
                // Takes a 60-high name row, then a 48-high rank row, and keeps the rest for the
                // icon at an aspect ratio of 2.
                Layout2D.VerticalFixedFloatLayout(layout, 60, 15, out nameLayout, out iconLayout);
                Layout2D.VerticalFixedFloatLayout(iconLayout, 48, 5, out rankLayout, out iconLayout);
                Layout2D.KeepAspectRatio(iconLayout, 2, out iconLayout);

                name = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(isRight ? Quasar.Meshes.Text.HorizontalAlignment.Right : Quasar.Meshes.Text.HorizontalAlignment.Left,
                                                                                                               nameLayout, 0.7f, Quasar.Meshes.Text.VerticalAlignment.Bottom), 32, false);
                name.Diffuse = GameTemplate.TitleColor;
                addMesh(name);

                rank = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(isRight ? Quasar.Meshes.Text.HorizontalAlignment.Right : Quasar.Meshes.Text.HorizontalAlignment.Left,
                                                                                                 rankLayout, 0.7f, Quasar.Meshes.Text.VerticalAlignment.Bottom), 50, true);
                rank.Diffuse = GameTemplate.TitleColor;
                addMesh(rank);

                icon = new Sized2DRectangleMesh(iconLayout, renderPass.RenderTarget);
                addMesh(icon);
                // The icon stays invisible until SetPlayer receives data and renders the pass.
                icon.Alpha = 0;

                weaponSkinScene = new WeaponSkinScene(icon.Size);
                renderPass.addSource(weaponSkinScene);
            }

            public void SetPlayer(INetworkGamer ng, Multiplayer.PlayerData playerData)
            {
                // The stored name is upper-cased, so a case-insensitive compare avoids reassigning
                // the same name every frame.
                if (string.Compare(name.Text, ng.Gamer.Gamertag, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    name.Text = ng.Gamer.Gamertag.ToUpper();
                }

                rank.StringBuilder.Length = 0;
                rank.StringBuilder.Append("RANK".Translate());
                rank.StringBuilder.Append(" ");

                // Without player data the rank line shows only its label, and the icon keeps
                // whatever state it had.
                if (playerData != null)
                {
                    rank.StringBuilder.AppendNumber(playerData.RankPoints);
                    weaponSkinScene.Update(playerData.WeaponId, playerData.CamoId);

                    // The pass renders on each SetPlayer call that has data, which DoUpdate makes
                    // every frame while the gamer is present.
                    renderPass.Render();
                    icon.Alpha = 1;
                }
            }

            protected override void DoUpdate()
            {
                weaponSkinScene.Update();
                base.DoUpdate();
            }

            public override void Dispose()
            {
                // Nulling the pass after disposing it makes a second Dispose skip it.
                if (renderPass != null)
                {
                    renderPass.Dispose();
                    renderPass = null;
                }

                base.Dispose();
            }
        }
    }
}
