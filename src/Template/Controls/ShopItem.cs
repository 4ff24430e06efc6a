/*
 * Builds and runs the shop screen. A root render item shows the player's money and lays out four
 * panels: a category strip, a weapon strip, a camo grid and a preview with a weapon-stats box.
 * Every panel keeps the shared Shop and redraws itself from the Shop's state when Shop.OnChange
 * fires. Each panel also calls its handler once in its constructor, so it is correct before the
 * first change. The strips and the grid show a window of items that starts at a base index. A
 * selection frame jumps to the cursor's slot and then eases back to the icon's size on each
 * update.
 */
using Quasar;
using Quasar.Elements.Cameras;
using LayoutData = Quasar.Global.Layout2D.LayoutData;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Render;
using Quasar.Shaders;
using Quasar.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using System.Text;
using System;
using FiringRange2.Logic;
using static FiringRange2.Logic.Mode.Arcade.UnlockData;
using FiringRange2.Scenes;

namespace FiringRange2.Template.Controls
{
	internal class ShopItem : RenderItem
	{
		private Shop shop;
		/// <summary>
		/// Rebuilt every frame in DoUpdate, so money spent or earned shows up even when no OnChange
		/// event fires.
		/// </summary>
		private TextMesh money;

		public ShopItem(Shop shop)
		{
			this.shop = shop;
			// The whole panel area is 80% of the pseudo back buffer wide and 65% tall, shifted up
			// by 5% of the height. Fixed 84-unit slices with 10-unit gaps are cut off it twice,
			// for the category and weapon strips. The remainder is then split into a fixed
			// 158-unit camo area and a floating preview area.
			LayoutData layout = new LayoutData(new Vector2(0, -Camera2D.PseudoBackBufferHeight * 0.05f), new Vector2(Camera2D.PseudoBackBufferWidth * 0.8f, Camera2D.PseudoBackBufferHeight * 0.65f));
			LayoutData rem, lay1;
			Layout2D.HorizontalFixedFloatLayout(layout, 84, 10, out lay1, out rem);
			LayoutData lay2;
			Layout2D.HorizontalFixedFloatLayout(rem, 84, 10, out lay2, out rem);
			LayoutData vr1, vr2;
			Layout2D.VerticalFixedFloatLayout(rem, 158, 10, out vr1, out vr2);

			// The money text sits at fixed pseudo back buffer coordinates, centre aligned, rather
			// than being placed by the panel layout.
			money = new TextMesh(GameTemplate.TitleFont, new TextDrawProperties(1, new Vector2(Camera2D.PseudoBackBufferWidth * 0.25f - 230 + 350 + 87 + 0.5f, Camera2D.PseudoBackBufferHeight * 0.35f + 0.5f), HorizontalAlignment.Center), 40, true);
			addMesh(money);

			// Plays the move sound on every shop change. It is not called here, so building the
			// screen makes no sound.
			shop.OnChange += new Action(shop_OnChange);

			addChild(new CategoryItem(shop, lay1));
			addChild(new WeaponItem(shop, lay2));
			addChild(new CamoItem(shop, vr1));
			addChild(new PreviewItem(shop, vr2));
		}

		private void shop_OnChange()
		{
			GameTemplate.MoveAudio.Start();
		}

		protected override void DoUpdate()
		{
			// Setting Length to 0 clears the builder and keeps its buffer, so the label is rebuilt
			// each frame without creating a new string.
			money.StringBuilder.Length = 0;
			money.StringBuilder.Append(LanguageExtender.Translate("MONEY"));
			money.StringBuilder.Append(": ");
			money.StringBuilder.AppendNumber(shop.UnlockData.Money);

			base.DoUpdate();
		}

		/// <summary>
		/// A square icon drawn through a mask, over a background tile whose texture shows the
		/// item's state.
		/// </summary>
		private class IconItem : RenderItem
		{
			private Sized2DRectangleMesh bgMesh, iconMesh;

			public LayoutData Layout;

			public IconItem(LayoutData layout)
			{
				// The crosshair texture is only a placeholder until SetTexture runs. The mask goes
				// into texture slot 1 for the SimpleMask shader.
				iconMesh = new Sized2DRectangleMesh(layout, TextureManager.Textures["ShopIcons/Crosshair"]);
				iconMesh.Shader = ShaderManager.Shaders["SimpleMask"];
				iconMesh.FirstMaterial.SetTexture(1, TextureManager.Textures["GUI/Shop/IconMask"]);
				addMesh(iconMesh);

				bgMesh = new Sized2DRectangleMesh(layout, TextureManager.Textures["GUI/Shop/IconBG"]);
				addMesh(bgMesh);

				// Kept public so the parent panels can place the selection frame over this icon.
				Layout = layout;
			}

			/// <summary>
			/// Only the icon texture comes from the caller. The state picks one of four background
			/// tiles, and a value outside the enum leaves the background unchanged.
			/// </summary>
			public void SetTexture(Texture2D texture, ItemState state)
			{
				iconMesh.Texture = texture;
				switch (state)
				{
					case ItemState.Nothing:
						bgMesh.Texture = TextureManager.Textures["GUI/Shop/IconBG"];
						break;
					case ItemState.Unlocked:
						bgMesh.Texture = TextureManager.Textures["GUI/Shop/IconBGUnlocked"];
						break;
					case ItemState.Locked:
						bgMesh.Texture = TextureManager.Textures["GUI/Shop/IconBGLocked"];
						break;
					case ItemState.Current:
						bgMesh.Texture = TextureManager.Textures["GUI/Shop/IconBGCurrent"];
						break;
				}
			}

			public void SetAlpha(float alpha)
			{
				bgMesh.Alpha = alpha;
				iconMesh.Alpha = alpha;
				// Diffuse is set too, so the icon darkens as well as fades. An alpha of 0.5 gives
				// a half-transparent, half-bright icon, while the background only fades.
				iconMesh.Diffuse = new Vector3(alpha);
			}

			public enum ItemState
			{
				Nothing, Current, Locked, Unlocked
			}
		}

		/// <summary>
		/// A strip of four slots showing the categories from BaseCategoryIndex onward.
		/// </summary>
		private class CategoryItem : RenderItem
		{
			private Shop shop;
			private IconItem[] icons;
			private Sized2DRectangleMesh selectionMesh;
			/// <summary>
			/// The size the selection frame shrinks toward in DoUpdate.
			/// </summary>
			private Vector2 targetSelectionSize;
			private Sized2DRectangleMesh bgMesh;

			public CategoryItem(Shop shop, LayoutData layout)
			{
				bgMesh = new Sized2DRectangleMesh(layout, Vector3.Zero);
				bgMesh.Alpha = 0.75f;
				addMesh(bgMesh);

				// From here on, layout is the inner area, 10 units in from the background's edge.
				Layout2D.InsideBorderLayout(layout, 10, out layout);
				icons = new IconItem[4];
				for (int i = 0; i < 4; i++)
				{
					LayoutData lay;
					// Slot i of a 1-by-4 grid with 10-unit gaps, then made square so the icons are
					// not stretched.
					Layout2D.GridLayout(layout, 1, 4, 10, i, out lay);
					Layout2D.KeepAspectRatio(lay, 1, out lay);
					icons[i] = new IconItem(lay);
					addChild(icons[i]);
				}

				// This starting size is overwritten by the OnChange call below. Wrapping the frame
				// in its own child item after the icons keeps it separate from the icon meshes.
				selectionMesh = new Sized2DRectangleMesh(icons[0].Layout.size * 1.1f, TextureManager.Textures["GUI/Shop/SelectionIcon"]);
				addChild(new RenderItem(selectionMesh));

				this.shop = shop;
				shop.OnChange += new Action(OnChange);
				OnChange();
			}

			/// <summary>
			/// Slot i shows category BaseCategoryIndex + i, and slots past CategoryCount are
			/// hidden. For example, with base 2 and 4 categories, slots 0 and 1 show categories 2
			/// and 3, and slots 2 and 3 are hidden.
			/// </summary>
			private void OnChange()
			{
				bool active = shop.CurrentState == Shop.ShopState.Category;
				for (int i = 0; i < 4; i++)
				{
					int index = shop.BaseCategoryIndex + i;
					if (index >= shop.CategoryCount)
					{
						icons[i].Visible = false;
					}
					else
					{
						icons[i].Visible = true;

						// The index is cast to ShopCategory. CategoryPath falls back to the Pistol
						// icon for any value it does not list.
						icons[i].SetTexture(TextureManager.Textures[CategoryPath((Shop.ShopCategory)index)], IconItem.ItemState.Nothing);

						// While the panel is active all icons are bright. Otherwise only the
						// chosen category stays bright, which shows the choice while another panel
						// has focus.
						if (active)
							icons[i].SetAlpha(1);
						else
						{
							if (index == shop.CurrentCategoryIndex)
								icons[i].SetAlpha(1);
							else
								icons[i].SetAlpha(0.5f);
						}
					}

					// The frame jumps to the current slot and starts 30 units larger than the
					// icon, and DoUpdate shrinks it back. If the current index is outside the
					// visible window, no slot matches and the frame keeps its old place.
					if (index == shop.CurrentCategoryIndex)
					{
						selectionMesh.Offset = icons[i].Layout.position;
						targetSelectionSize = icons[i].Layout.size;
						selectionMesh.Size = targetSelectionSize + new Vector2(30);
					}
				}

				// The frame is still moved when the panel is inactive, just hidden, so it is
				// already in place when focus returns.
				if (active)
					selectionMesh.Alpha = 1;
				else
					selectionMesh.Alpha = 0;

				// The focused panel gets an opaque title-coloured background; the others get 75%
				// black.
				if (active)
				{
					bgMesh.Diffuse = GameTemplate.TitleColor;
					bgMesh.Alpha = 1;
				}
				else
				{
					bgMesh.Diffuse = Vector3.Zero;
					bgMesh.Alpha = 0.75f;
				}
			}

			protected override void DoUpdate()
			{
				// Each update closes 10% of the remaining gap. A frame 30 units too large is 27
				// over after one update and about 2.4 over after 24. The speed therefore depends
				// on how often updates run.
				selectionMesh.Size = Vector2.Lerp(selectionMesh.Size, targetSelectionSize, 0.1f);

				base.DoUpdate();
			}

			private static String CategoryPath(Shop.ShopCategory category)
			{
				switch (category)
				{
					case Shop.ShopCategory.Pistol:
						return "ShopIcons/Categories/Pistol";
					case Shop.ShopCategory.SMG:
						return "ShopIcons/Categories/SMG";
					case Shop.ShopCategory.AssaultRifle:
						return "ShopIcons/Categories/AssaultRifle";
					case Shop.ShopCategory.Sniper:
						return "ShopIcons/Categories/Sniper";
					default:
						return "ShopIcons/Categories/Pistol";
				}
			}
		}

		/// <summary>
		/// A strip of four slots showing the current category's weapons from BaseWeaponIndex
		/// onward. Each icon is tagged as equipped, owned, affordable or locked.
		/// </summary>
		private class WeaponItem : RenderItem
		{
			private Shop shop;
			private IconItem[] icons;
			private Sized2DRectangleMesh selectionMesh, bgMesh;
			private Vector2 targetSelectionSize;

			public WeaponItem(Shop shop, LayoutData layout)
			{
				// The grey is only the starting colour; OnChange below replaces it at once.
				bgMesh = new Sized2DRectangleMesh(layout, new Vector3(0.8f));
				bgMesh.Alpha = 0.75f;
				addMesh(bgMesh);

				Layout2D.InsideBorderLayout(layout, 10, out layout);
				icons = new IconItem[4];
				for (int i = 0; i < 4; i++)
				{
					LayoutData lay;
					Layout2D.GridLayout(layout, 1, 4, 10, i, out lay);
					Layout2D.KeepAspectRatio(lay, 1, out lay);
					icons[i] = new IconItem(lay);
					addChild(icons[i]);
				}

				selectionMesh = new Sized2DRectangleMesh(icons[0].Layout.size * 1.1f, TextureManager.Textures["GUI/Shop/SelectionIcon"]);
				addChild(new RenderItem(selectionMesh));

				this.shop = shop;
				shop.OnChange += new Action(OnChange);
				OnChange();
			}

			private void OnChange()
			{
				bool active = (shop.CurrentState == Shop.ShopState.Weapons);
				for (int i = 0; i < 4; i++)
				{
					int index = shop.BaseWeaponIndex + i;
					if (index >= shop.WeaponCount)
					{
						icons[i].Visible = false;
					}
					else
					{
						icons[i].Visible = true;

						// The order of the checks matters. The equipped weapon is tested first so
						// it shows as Current rather than plain owned. Unlocked here means not yet
						// owned but affordable, and Locked means not owned and not affordable.
						IconItem.ItemState state = IconItem.ItemState.Nothing;
						WeaponUnlockData weapon = shop.GetWeapon(index);
						if (shop.CurrentWeaponCategory.CurrentWeapon == weapon)
							state = IconItem.ItemState.Current;
						else if (weapon.IsUnlocked)
							state = IconItem.ItemState.Nothing;
						else if (shop.UnlockData.CanBuyWeapon(weapon))
							state = IconItem.ItemState.Unlocked;
						else
							state = IconItem.ItemState.Locked;

						icons[i].SetTexture(TextureManager.Textures["ShopIcons/Guns/" + weapon.Name], state);

						if (active)
							icons[i].SetAlpha(1);
						else
						{
							// When the panel is inactive, the equipped weapon stays bright. That
							// is not necessarily the cursor position the selection frame follows
							// below.
							if (shop.CurrentWeaponCategory.CurrentWeapon == weapon)
								icons[i].SetAlpha(1);
							else
								icons[i].SetAlpha(0.5f);
						}
					}

					// The frame follows CurrentWeaponIndex, the cursor, which can differ from the
					// equipped weapon marked as Current above.
					if (index == shop.CurrentWeaponIndex)
					{
						selectionMesh.Offset = icons[i].Layout.position;
						targetSelectionSize = icons[i].Layout.size;
						selectionMesh.Size = targetSelectionSize + new Vector2(30);
					}
				}

				if (active)
					selectionMesh.Alpha = 1;
				else
					selectionMesh.Alpha = 0;

				if (active)
				{
					bgMesh.Diffuse = GameTemplate.TitleColor;
					bgMesh.Alpha = 1;
				}
				else
				{
					bgMesh.Diffuse = Vector3.Zero;
					bgMesh.Alpha = 0.75f;
				}
			}

			protected override void DoUpdate()
			{
				selectionMesh.Size = Vector2.Lerp(selectionMesh.Size, targetSelectionSize, 0.1f);

				base.DoUpdate();
			}
		}

		/// <summary>
		/// A grid of twelve camo slots for the current weapon, with arrows that hint that more
		/// camos lie above or below the visible window.
		/// </summary>
		private class CamoItem : RenderItem
		{
			private Shop shop;
			private IconItem[] icons;
			private Sized2DRectangleMesh selectionMesh, bgMesh, upArrow, downArrow;
			private Vector2 targetSelectionSize;

			public CamoItem(Shop shop, LayoutData layout)
			{
				bgMesh = new Sized2DRectangleMesh(layout, new Vector3(0.8f));
				bgMesh.Alpha = 0.75f;
				addMesh(bgMesh);

				// Both arrows use the same texture. They sit 16 units outside the top and bottom
				// edges, and the up arrow is rotated by Pi so it points the other way.
				upArrow = new Sized2DRectangleMesh(new Vector2(32), TextureManager.Textures["GUI/Shop/SelectorArrow"]);
				upArrow.Diffuse = new Vector3(1.0f);
				upArrow.Offset = layout.Top - new Vector2(0, 16);
				upArrow.Rotation = MathHelper.Pi;
				addMesh(upArrow);
				downArrow = new Sized2DRectangleMesh(new Vector2(32), TextureManager.Textures["GUI/Shop/SelectorArrow"]);
				downArrow.Offset = layout.Bottom + new Vector2(0, 16);
				downArrow.Diffuse = new Vector3(1.0f);
				addMesh(downArrow);

				// The border is applied only after the arrows are placed, so the arrows are
				// positioned from the outer edge.
				Layout2D.InsideBorderLayout(layout, 10, out layout);
				icons = new IconItem[12];
				for (int i = 0; i < 12; i++)
				{
					LayoutData lay;
					// Slot i of a 6-by-2 grid gives the twelve cells; CamoItem's loops and the
					// arrow test all assume this count of 12.
					Layout2D.GridLayout(layout, 6, 2, 10, i, out lay);
					Layout2D.KeepAspectRatio(lay, 1, out lay);
					icons[i] = new IconItem(lay);
					addChild(icons[i]);
				}

				selectionMesh = new Sized2DRectangleMesh(icons[0].Layout.size * 1.1f, TextureManager.Textures["GUI/Shop/SelectionIcon"]);
				addChild(new RenderItem(selectionMesh));

				this.shop = shop;
				shop.OnChange += new Action(OnChange);
				OnChange();
			}

			private void OnChange()
			{
				bool active = shop.CurrentState == Shop.ShopState.Camo;
				for (int i = 0; i < 12; i++)
				{
					int index = shop.BaseCamoIndex + i;
					if (index >= shop.CamoCount)
					{
						icons[i].Visible = false;
					}
					else
					{
						icons[i].Visible = true;

						IconItem.ItemState state = IconItem.ItemState.Nothing;
						WeaponSkinUnlockData skin = shop.GetCamo(index);
						// The same priority as the weapon strip applies, checked against the camos
						// of the current weapon: equipped skin, then owned, then affordable, then
						// locked.
						if (shop.CurrentWeapon.CurrentSkin == skin)
							state = IconItem.ItemState.Current;
						else if (skin.IsUnlocked)
							state = IconItem.ItemState.Nothing;
						else if (shop.UnlockData.CanBuyCamo(skin))
							state = IconItem.ItemState.Unlocked;
						else
							state = IconItem.ItemState.Locked;

						icons[i].SetTexture(TextureManager.Textures["ShopIcons/Camos/" + skin.Name], state);

						if (active)
							icons[i].SetAlpha(1);
						else
						{
							if (shop.CurrentWeapon.CurrentSkin == skin)
								icons[i].SetAlpha(1);
							else
								icons[i].SetAlpha(0.5f);
						}
					}

					if (index == shop.CurrentCamoIndex)
					{
						selectionMesh.Offset = icons[i].Layout.position;
						targetSelectionSize = icons[i].Layout.size;
						selectionMesh.Size = targetSelectionSize + new Vector2(30);
					}
				}

				if (active)
					selectionMesh.Alpha = 1;
				else
					selectionMesh.Alpha = 0;

				if (active)
				{
					bgMesh.Diffuse = GameTemplate.TitleColor;
					bgMesh.Alpha = 1;
					// The arrows show only while the grid has focus and there are hidden camos in
					// that direction. With 20 camos and base 0, only the down arrow shows. With
					// base 8, 8 + 12 < 20 is false, so only the up arrow shows.
					upArrow.Alpha = shop.BaseCamoIndex > 0 ? 1 : 0;
					downArrow.Alpha = shop.BaseCamoIndex + 12 < shop.CamoCount ? 1 : 0;
				}
				else
				{
					bgMesh.Diffuse = Vector3.Zero;
					bgMesh.Alpha = 0.75f;
					upArrow.Alpha = downArrow.Alpha = 0;
				}
			}

			protected override void DoUpdate()
			{
				selectionMesh.Size = Vector2.Lerp(selectionMesh.Size, targetSelectionSize, 0.1f);

				base.DoUpdate();
			}
		}

		/// <summary>
		/// A box with bars for range, reload and fire rate, plus the clip size as text, for the
		/// weapon the shop is pointing at.
		/// </summary>
		private class WeaponAttributesItem : RenderItem
		{
			/// <summary>
			/// In each pair, element 0 is the white filled part of the bar and element 1 is the dim
			/// remainder.
			/// </summary>
			private Sized2DRectangleMesh[] range = new Sized2DRectangleMesh[2];
			private Sized2DRectangleMesh[] reload = new Sized2DRectangleMesh[2];
			private Sized2DRectangleMesh[] rate = new Sized2DRectangleMesh[2];
			private LayoutData rangeLayout, reloadLayout, rateLayout;
			private TextBoxMesh clipText;
			private Shop shop;

			public WeaponAttributesItem(Shop shop, LayoutData layout)
			{
				this.shop = shop;

				Sized2DRectangleMesh bg = new Sized2DRectangleMesh(layout, new Vector3(0));
				bg.Alpha = 0.75f;
				addMesh(bg);

				// These start with default layouts; shop_OnChange gives them their real bounds.
				range[0] = new Sized2DRectangleMesh(default(LayoutData), Vector3.One);
				addMesh(range[0]);
				range[1] = new Sized2DRectangleMesh(default(LayoutData), new Vector3(0.4f));
				addMesh(range[1]);
				reload[0] = new Sized2DRectangleMesh(default(LayoutData), Vector3.One);
				addMesh(reload[0]);
				reload[1] = new Sized2DRectangleMesh(default(LayoutData), new Vector3(0.4f));
				addMesh(reload[1]);
				rate[0] = new Sized2DRectangleMesh(default(LayoutData), Vector3.One);
				addMesh(rate[0]);
				rate[1] = new Sized2DRectangleMesh(default(LayoutData), new Vector3(0.4f));
				addMesh(rate[1]);

				LayoutData tmp;
				Layout2D.InsideBorderLayout(layout, 8, out tmp);

				LayoutData lay;
				// The inner area is an 8-cell grid. Cells 0, 2, 4 and 6 hold the labels, and cells
				// 1, 3, 5 and 7 hold the matching bar or clip-size value.
				Layout2D.GridLayout(tmp, 2, 4, 5, 0, out lay);
				TextBoxMesh text = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, lay, 0.6f, VerticalAlignment.Center), 16);
				text.Text = LanguageExtender.Translate("RANGE");
				addMesh(text);

				Layout2D.GridLayout(tmp, 2, 4, 5, 2, out lay);
				text = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, lay, 0.6f, VerticalAlignment.Center), 16);
				text.Text = LanguageExtender.Translate("RELOAD_CAPS");
				addMesh(text);

				Layout2D.GridLayout(tmp, 2, 4, 5, 4, out lay);
				text = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, lay, 0.6f, VerticalAlignment.Center), 16);
				text.Text = LanguageExtender.Translate("FIRE_RATE");
				addMesh(text);

				Layout2D.GridLayout(tmp, 2, 4, 5, 6, out lay);
				text = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, lay, 0.6f, VerticalAlignment.Center), 16);
				text.Text = LanguageExtender.Translate("CLIP_SIZE");
				addMesh(text);

				Layout2D.GridLayout(tmp, 2, 4, 5, 1, out rangeLayout);
				Layout2D.GridLayout(tmp, 2, 4, 5, 3, out reloadLayout);
				Layout2D.GridLayout(tmp, 2, 4, 5, 5, out rateLayout);
				Layout2D.GridLayout(tmp, 2, 4, 5, 7, out lay);
				// The bars are trimmed by 2 units vertically so they are thinner than their label
				// rows.
				Layout2D.InsideVerticalBorderLayout(rangeLayout, 2, out rangeLayout);
				Layout2D.InsideVerticalBorderLayout(reloadLayout, 2, out reloadLayout);
				Layout2D.InsideVerticalBorderLayout(rateLayout, 2, out rateLayout);
				clipText = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, lay, 0.6f, VerticalAlignment.Center), 8, true);
				addMesh(clipText);

				shop.OnChange += new Action(shop_OnChange);
				shop_OnChange();
			}

			/// <summary>
			/// In the Category state, the category's equipped weapon is shown. In the Weapons and
			/// Camo states, the weapon under the cursor is shown.
			/// </summary>
			private void shop_OnChange()
			{
				WeaponUnlockData data;
				switch (shop.CurrentState)
				{
					case Shop.ShopState.Category:
						data = shop.CurrentWeaponCategory.CurrentWeapon;
						break;
					case Shop.ShopState.Weapons:
						data = shop.CurrentWeapon;
						break;
					case Shop.ShopState.Camo:
						data = shop.CurrentWeapon;
						break;
					default:
						data = shop.CurrentWeaponCategory.CurrentWeapon;
						break;
				}

				clipText.StringBuilder.Length = 0;
				clipText.StringBuilder.AppendNumber(data.Weapon.Attributes.ClipSize);

				LayoutData lay1, lay2;
				// The bar's area is split in two, with the attribute value setting the relative
				// size of the bright part and the dim part taking the rest.
				Layout2D.HorizontalRelativeSizeLayout(rateLayout, data.Weapon.ShopAttributes.FireRate, 0, out lay1, out lay2);
				rate[0].Layout = lay1;
				rate[1].Layout = lay2;

				Layout2D.HorizontalRelativeSizeLayout(rangeLayout, data.Weapon.ShopAttributes.Range, 0, out lay1, out lay2);
				range[0].Layout = lay1;
				range[1].Layout = lay2;

				Layout2D.HorizontalRelativeSizeLayout(reloadLayout, data.Weapon.ShopAttributes.Reload, 0, out lay1, out lay2);
				reload[0].Layout = lay1;
				reload[1].Layout = lay2;
			}
		}

		/// <summary>
		/// Shows the selected item's description and price, a stats box, and a 3D view of the
		/// weapon. The 3D view is rendered offscreen and drawn as a textured rectangle.
		/// </summary>
		private class PreviewItem : RenderItem
		{
			private TextBoxMesh title, price;
			private Shop shop;
			private RenderProcess rp;
			private RenderTarget2D target;
			private WeaponSkinScene weaponSkinScene;
			private Sized2DRectangleMesh weaponRectangle;

			public PreviewItem(Shop shop, LayoutData layout)
			{
				this.shop = shop;

				Sized2DRectangleMesh bg = new Sized2DRectangleMesh(layout, GameTemplate.TitleColor);
				bg.Alpha = 0.75f;
				addMesh(bg);

				Layout2D.InsideBorderLayout(layout, 10, out layout);
				LayoutData tmp, tmp2;
				// The inner area is divided into the price region tmp2 and a region tmp. A fixed
				// 100-unit title area is then taken from tmp.
				Layout2D.VerticalFloatFixedLayout(layout, 100, 2, out tmp2, out tmp);

				LayoutData up, down;
				Layout2D.VerticalFixedFloatLayout(tmp, 100, 10, out up, out down);

				// The stats box is placed at a fixed 220-by-100 size, offset from the inner area's
				// bottom-left corner, and drawn over the preview.
				LayoutData weaponStatsLayout = new LayoutData(layout.BottomLeft + new Vector2(110, 50), new Vector2(220, 100));
				addChild(new WeaponAttributesItem(shop, weaponStatsLayout));

				title = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, up, 1.0f, VerticalAlignment.Bottom), 40);
				// This placeholder text is replaced by the first OnChange call below.
				title.Text = "DETAILS_TITLE";
				addMesh(title);

				price = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, tmp2, 1, VerticalAlignment.Center), 40, true);
				addMesh(price);

				// The offscreen target is 1024 by 512. It is cleared to transparent black each
				// time, so only the weapon covers the panel background. Depth is cleared too for
				// the 3D render.
				target = RenderPass2D.CreateRenderTarget(new Vector2(1024, 512));

				rp = new RenderProcess(target);
				rp.FinalRenderPass.MustClearColor = true;
				rp.FinalRenderPass.BackgroundColor = new Color(0, 0, 0, 0);
				rp.FinalRenderPass.MustClearDepth = true;

				weaponSkinScene = new WeaponSkinScene(layout.size);

				rp.addSource(weaponSkinScene);
				// The render process and scene are handed to the current game section so the
				// weapon is rendered into the target alongside the normal frame.
				BaseGame.Instance.CurrentGameSection.AddExtraRenderProcess(rp);
				BaseGame.Instance.CurrentGameSection.AddScene(weaponSkinScene, false);

				// This rectangle draws the offscreen result inside the panel.
				weaponRectangle = new Sized2DRectangleMesh(layout, target);
				addMesh(weaponRectangle);

				shop.OnChange += new Action(OnChange);
				OnChange();
			}

			/// <summary>
			/// A price of 0 means no price line. That is the case in the Category state, for owned
			/// items, and for any item priced 0. The builder is still cleared first, so an old
			/// price never lingers.
			/// </summary>
			private void OnChange()
			{
				price.StringBuilder.Length = 0;
				int money = 0;
				bool canBuy = false;

				switch (shop.CurrentState)
				{
					case Shop.ShopState.Category:
						// Category descriptions come from SkinManager. Weapon and camo
						// descriptions are language keys translated below.
						title.Text = SkinManager.GetWeaponCategoryDescription(Shop.WeaponCategoryFor(shop.CurrentCategory));
						break;
					case Shop.ShopState.Weapons:
						if (!shop.CurrentWeapon.IsUnlocked)
						{
							money = shop.CurrentWeapon.Price;
							canBuy = shop.UnlockData.CanBuyWeapon(shop.CurrentWeapon);
						}
						title.Text = LanguageExtender.Translate(shop.CurrentWeapon.Description);
						break;
					case Shop.ShopState.Camo:
						if (!shop.CurrentCamo.IsUnlocked)
						{
							money = shop.CurrentCamo.Price;
							canBuy = shop.UnlockData.CanBuyCamo(shop.CurrentCamo);
						}
						title.Text = LanguageExtender.Translate(shop.CurrentCamo.Description);
						break;
				}

				if (money != 0)
				{
					price.StringBuilder.Append(LanguageExtender.Translate("PRICE"));
					price.StringBuilder.Append(": ");
					price.StringBuilder.AppendNumber(money, AppendNumberOptions.UseThousandSeparator);
					// Affordable prices are white; unaffordable ones are tinted red at 0.7, 0.5,
					// 0.5.
					price.Diffuse = new Vector3(canBuy ? 1 : 0.7f, canBuy ? 1 : 0.5f, canBuy ? 1 : 0.5f);
				}

				// In the Camo state, the weapon under the cursor is shown wearing the camo under
				// the cursor, so a skin can be previewed before it is bought. The other states
				// show the weapon's equipped skin.
				switch (shop.CurrentState)
				{
					case Shop.ShopState.Category:
						weaponSkinScene.Update(shop.CurrentWeaponCategory.CurrentWeapon.Name, shop.CurrentWeaponCategory.CurrentWeapon.CurrentSkin.Name);
						break;
					case Shop.ShopState.Weapons:
						weaponSkinScene.Update(shop.CurrentWeapon.Name, shop.CurrentWeapon.CurrentSkin.Name);
						break;
					case Shop.ShopState.Camo:
						weaponSkinScene.Update(shop.CurrentWeapon.Name, shop.CurrentCamo.Name);
						break;
				}
			}

			protected override void DoUpdate()
			{
				base.DoUpdate();
			}
		}
	}
}
