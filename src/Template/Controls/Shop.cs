/*
 * Runs a three-level shop browser driven entirely by menu input in Update: categories, then the
 * weapons of the chosen category, then the camos of the chosen weapon. Each level keeps its own
 * selected index and page start. Update moves the selection on a grid whose shape depends on the
 * level, stores it and raises OnChange. It then handles interact to descend, equip or buy, and
 * cancel to climb back or raise OnCancel. Purchases go through the unlock data taken from the
 * persistent game data, trial mode shows a prompt instead, and buying a camo rechecks every weapon
 * for two awards.
 */
using System;
using System.Linq;
using Quasar.GUI.Controls;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Microsoft.Xna.Framework;
using Quasar.Meshes.Text;
using Quasar.Meshes;
using Microsoft.Xna.Framework.Input;
using Quasar.Input;
using Quasar.GameUtils.Game;
using Quasar.GameUtils.Template;
using Quasar.Language;
using FiringRange2.Logic.Mode.Arcade;
using static FiringRange2.Logic.Stage.Weapon;
using Quasar.GUI;
using Quasar.Global;
using Quasar.Audios;
using Microsoft.Xna.Framework.Audio;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Awards;

namespace FiringRange2.Template.Controls
{
    class Shop : InteractiveControl
    {
        /// <summary>
        /// Hides the base control's Type name and is the value ControlType reports.
        /// </summary>
        public new const string Type = "Shop";

        public const int NUM_COLUMNS = 6;
        public const int NUM_ROWS = 2;
        /// <summary>
        /// Camo pages hold 6 x 2 = 12 items.
        /// </summary>
        public const int ITEMS_PER_PAGE = NUM_COLUMNS * NUM_ROWS;

        /// <summary>
        /// Category and weapon lists are one column of this many rows, so a page there holds four
        /// entries.
        /// </summary>
        public const int ITEMS_PER_COLUMN = 4;

        /// <summary>
        /// Created in the constructor, then disposed and nulled in Dispose.
        /// </summary>
        PooledAudio buySound;

        public enum ShopState
        {
            Category,
            Weapons,
            Camo
        }

        /// <summary>
        /// The shop opens at the category level; only Update changes this state.
        /// </summary>
        ShopState currentState

            = ShopState.Category;


        public ShopState CurrentState
        {
            get { return currentState; }
        }

        /// <summary>
        /// Each event is backed by a private field, so Dispose can drop all subscribers at once by
        /// setting it to null.
        /// </summary>
        event Action onChange;
        public event Action OnChange
        {
            add { onChange += value; }
            remove { onChange -= value; }
        }

        event Action onCancel;
        public event Action OnCancel
        {
            add { onCancel += value; }
            remove { onCancel -= value; }
        }

        /// <summary>
        /// Values 0 to 3 double as category indices; Count is not a category but the number of
        /// categories.
        /// </summary>
        public enum ShopCategory
        {
            Pistol = 0,
            SMG = 1,
            AssaultRifle = 2,
            Sniper = 3,
            Count = 4
        }

        public ShopCategory CurrentCategory
        {
            get { return (ShopCategory)currentCategoryIndex; }
        }

        public override string ControlType
        {
            get
            {
                return Type;
            }
        }

        /// <summary>
        /// Pointer clicks are never claimed; the shop reacts only to the menu input read in Update.
        /// </summary>
        public override bool CheckClick(Quasar.GUI.Controls.ClickType type, Vector2 position)
        {
            return false;
        }

        /// <summary>
        /// Each level keeps a selected index and a base index, which is the first item of the page
        /// holding the selection; for example, camo 13 has base 12.
        /// </summary>
        private int currentCategoryIndex, baseCategoryIndex;
        private int currentWeaponIndex, baseWeaponIndex;
        private int currentCamoIndex, baseCamoIndex;

        public int CurrentCategoryIndex { get { return currentCategoryIndex; } }
        public int BaseCategoryIndex { get { return baseCategoryIndex; } }
        public int CategoryCount { get { return (int)ShopCategory.Count; } }

        UnlockData unlockData;

        /// <summary>
        /// Resolved from currentCategoryIndex on each access, so CurrentWeapon and CurrentCamo
        /// below follow whatever category is selected.
        /// </summary>
        public UnlockData.WeaponCategoryUnlockData CurrentWeaponCategory
        {
            get { return unlockData.GetWeaponCategory(WeaponCategoryFor(CurrentCategory)); }
        }

        /// <summary>
        /// Maps shop categories to weapon types; Count or any other value falls back to Pistol.
        /// </summary>
        public static WeaponTypes WeaponCategoryFor(ShopCategory category)
        {
            switch (category)
            {
                case ShopCategory.AssaultRifle: return WeaponTypes.AssaultRifle;
                case ShopCategory.Pistol: return WeaponTypes.Pistol;
                case ShopCategory.SMG: return WeaponTypes.SMG;
                case ShopCategory.Sniper: return WeaponTypes.SniperRifle;
                default: return WeaponTypes.Pistol;
            }
        }

        public int CurrentWeaponIndex { get { return currentWeaponIndex; } }
        public int BaseWeaponIndex { get { return baseWeaponIndex; } }
        public int WeaponCount { get { return CurrentWeaponCategory.WeaponCount; } }
        public UnlockData.WeaponUnlockData CurrentWeapon
        {
            get { return CurrentWeaponCategory.GetWeapon(currentWeaponIndex); }
        }

        /// <summary>
        /// Indexes into the currently selected category, whatever weapon is selected.
        /// </summary>
        public UnlockData.WeaponUnlockData GetWeapon(int index)
        {
            return CurrentWeaponCategory.GetWeapon(index);
        }

        /// <summary>
        /// Indexes the camos of the currently selected weapon.
        /// </summary>
        public UnlockData.WeaponSkinUnlockData GetCamo(int index)
        {
            return CurrentWeapon.GetCamo(index);
        }

        public int CurrentCamoIndex { get { return currentCamoIndex; } }
        public int BaseCamoIndex { get { return baseCamoIndex; } }
        public int CamoCount { get { return CurrentWeapon.CamoCount; } }
        public UnlockData.WeaponSkinUnlockData CurrentCamo
        {
            get { return CurrentWeapon.GetCamo(currentCamoIndex); }
        }

        public UnlockData UnlockData { get { return unlockData; } }

        public Shop(Quasar.GUI.Layout layout) :
            base(layout)
        {
            buySound = new PooledAudio(SoundEffectManager.SoundEffects["BullseyeSound"], 3);
            // The as cast gives null for any other persistent data type, which would fail when
            // UnlockData is read.
            ArcadePersistentGameData data = (GameManager.PersistentData as ArcadePersistentGameData);
            unlockData = data.UnlockData;
        }

        public void InvokeEvent()
        {
            if (onChange != null)
            {
                onChange();
            }
        }

        /// <summary>
        /// Called each frame. Movement, then interact, then cancel or back are checked in that
        /// order, so one frame can move the selection and then act on the new item.
        /// </summary>
        public override void Update()
        {
            int cols, rows;
            int selectedIndex;
            int baseIndex;
            int count;

            // Picks the index pair, grid shape and item count for the current level; any state
            // other than Category or Weapons is treated as Camo.
            switch (currentState)
            {
                case ShopState.Category:                                                  
                    selectedIndex = currentCategoryIndex;
                    baseIndex = baseCategoryIndex;
                    cols = 1;
                    rows = ITEMS_PER_COLUMN;
                    count = (int)ShopCategory.Count;
                    break;
                case ShopState.Weapons:                    
                    selectedIndex = currentWeaponIndex;
                    baseIndex = baseWeaponIndex;
                    cols = 1;
                    rows = ITEMS_PER_COLUMN;
                    count = CurrentWeaponCategory.WeaponCount;
                    break;
                default:
                    selectedIndex = currentCamoIndex;
                    baseIndex = baseCamoIndex;
                    cols = NUM_COLUMNS;
                    rows = NUM_ROWS;
                    count = CurrentWeapon.CamoCount;
                    break;
            }

            // Remembered so the index and base are stored, and OnChange raised, only when a key
            // actually moved the selection.
            int oldIndex = selectedIndex;

            // Left and right step by one within 0 to count - 1. Up steps back one row only if a
            // full row lies above. Down steps one row and clamps to the last item, so with 14
            // camos index 10 goes to min(13, 16) = 13. With one column, up and down act like left
            // and right.
            if (InputManager.MenuLeftRepeat() && selectedIndex > 0)
            {
                selectedIndex--;
            }

            if (InputManager.MenuRightRepeat() && selectedIndex < count - 1)
            {
                selectedIndex++;
            }

            if (InputManager.MenuUpRepeat() && selectedIndex >= cols)
            {
                selectedIndex -= cols;
            }

            if (InputManager.MenuDownRepeat() && selectedIndex < count)
            {
                selectedIndex = Math.Min(count - 1, selectedIndex + cols);
            }

            // Rounds down to the start of the page: with 12 per page, index 13 gives 12; with 4
            // per page, index 5 gives 4.
            baseIndex = selectedIndex / (cols * rows) * (cols * rows);

            if (oldIndex != selectedIndex)
            {
                switch (currentState)
                {
                    case ShopState.Category:
                        currentCategoryIndex = selectedIndex;
                        baseCategoryIndex = baseIndex;
                        InvokeEvent();
                        break;
                    case ShopState.Weapons:
                        currentWeaponIndex = selectedIndex;
                        baseWeaponIndex = baseIndex;
                        InvokeEvent();
                        break;
                    default:
                        currentCamoIndex = selectedIndex;
                        baseCamoIndex = baseIndex;
                        InvokeEvent();
                        break;
                }
            }

            PlayerIndex pi = PlayerIndex.One;

            if (InputManager.MenuInteract(ref pi))
            {
                switch (currentState)
                {
                    // Entering a category selects the weapon it has equipped and pages to it, so
                    // an equipped index of 6 opens the page that starts at 4.
                    case ShopState.Category:
                        currentState = ShopState.Weapons;
                        currentWeaponIndex = CurrentWeaponCategory.CurrentWeaponIndex;
                        baseWeaponIndex = (currentWeaponIndex / ITEMS_PER_COLUMN) * ITEMS_PER_COLUMN;
                        InvokeEvent();
                        break;
                    case ShopState.Weapons:
                        
                        // An unlocked weapon is equipped and the camo level opens on its current
                        // skin. A locked weapon goes through the purchase flow, and the shop stays
                        // on the weapon level.
                        if (CurrentWeapon.IsUnlocked)
                        {
                            unlockData.SetCurrentWeapon(CurrentWeaponCategory, CurrentWeapon);
                            currentCamoIndex = CurrentWeapon.CurrentSkinIndex;
                            baseCamoIndex = (currentCamoIndex / ITEMS_PER_PAGE) * ITEMS_PER_PAGE;
                            currentState = ShopState.Camo;
                            InvokeEvent();
                        }
                        else
                        {
                            // Trial players get a dialog whose Yes answer starts the platform
                            // purchase. Other players buy if the unlock data allows it, which
                            // plays the buy sound and equips the weapon; otherwise they hear the
                            // cancel sound and see a not-enough-money message.
                            if (!PlatformInterface.Instance.IsTrial)
                            {
                                if (unlockData.CanBuyWeapon(CurrentWeapon))
                                {
                                    buySound.Start();
                                    unlockData.BuyWeapon(CurrentWeapon);
                                    unlockData.SetCurrentWeapon(CurrentWeaponCategory, CurrentWeapon);
                                    InvokeEvent();
                                }
                                else
                                {
                                    GameTemplate.LayoutCancelAudio.Start();
                                    Layout.ShowMessage("COULD_NOT_BUY".Translate(), "NOT_ENOUGH_MONEY".Translate());
                                }
                            }
                            else
                            {
                                Layout.ShowDialog(LanguageManager.Texts["TRIAL_MODE_TITLE"], LanguageManager.Texts["SHOP_TRIAL"], DialogOptions.YesNo, OnPurchaseDialog);
                            }
                        }
                        break;
                    case ShopState.Camo:
                         // Same flow as for weapons: an unlocked camo is equipped, a locked one is
                         // bought and equipped when affordable, and trial mode shows the prompt.
                         if (CurrentCamo.IsUnlocked)
                        {
                            unlockData.SetCurrentCamo(CurrentWeapon, CurrentCamo);
                            InvokeEvent();
                        }
                         else
                         {
                             if (!PlatformInterface.Instance.IsTrial)
                             {
                                 if (unlockData.CanBuyCamo(CurrentCamo))
                                 {
                                     buySound.Start();
                                     unlockData.BuyCamo(CurrentCamo);
                                     unlockData.SetCurrentCamo(CurrentWeapon, CurrentCamo);
                                     InvokeEvent();

                                     // After each camo purchase, every weapon in WeaponTypes 0 to
                                     // 3 is rechecked. A locked weapon clears the overall flag,
                                     // and its camos are skipped.
                                     bool unlockedEverything = true;
                                     for (int i = 0; i < 4; i++)
                                     {
                                         UnlockData.WeaponCategoryUnlockData category = unlockData.GetWeaponCategory((WeaponTypes)i);
                                         for (int j = 0; j < category.WeaponCount; j++)
                                         {
                                             UnlockData.WeaponUnlockData weapon = category.GetWeapon(j);
                                             if (!weapon.IsUnlocked)
                                             {
                                                 unlockedEverything = false;
                                                 continue;
                                             }

                                             // A weapon counts as complete when the scan finds no
                                             // locked camo, so a weapon with no camos also counts
                                             // as complete.
                                             bool unlockedEverythingForWeapon = true;
                                             for (int k = 0; k < weapon.CamoCount; k++)
                                             {
                                                 UnlockData.WeaponSkinUnlockData camo = weapon.GetCamo(k);
                                                 if (!camo.IsUnlocked)
                                                 {
                                                     unlockedEverything = false;
                                                     unlockedEverythingForWeapon = false;
                                                     break;
                                                 }
                                             }

                                             // Each complete weapon found triggers this award for
                                             // every player index the input manager lists, and the
                                             // request is repeated on every later purchase.
                                             if (unlockedEverythingForWeapon)
                                             {
                                                 foreach (PlayerIndex playerIndex in InputManager.PlayerIndices)
                                                 {
                                                     AwardManager.Instance.UnlockAward(playerIndex, "show_me_the_money");
                                                 }
                                             }
                                         }
                                     }

                                     // Set only when every weapon in the four categories and all
                                     // of their camos are unlocked.
                                     if (unlockedEverything)
                                     {
                                         foreach (PlayerIndex playerIndex in InputManager.PlayerIndices)
                                         {
                                             AwardManager.Instance.UnlockAward(playerIndex, "gold_farmer");
                                         }
                                     }
                                 }
                                 else
                                 {
                                     GameTemplate.LayoutCancelAudio.Start();
                                     Layout.ShowMessage("COULD_NOT_BUY".Translate(), "NOT_ENOUGH_MONEY".Translate());
                                 }
                             }
                             else
                             {
                                 Layout.ShowDialog(LanguageManager.Texts["TRIAL_MODE_TITLE"], LanguageManager.Texts["SHOP_TRIAL"], DialogOptions.YesNo, OnPurchaseDialog);
                             }
                        }
                        break;
                }
            }

            // Cancel climbs one level and keeps the stored indices; at the category level it
            // raises OnCancel. Back raises OnCancel from any level, but it is checked only when
            // cancel was not pressed.
            if (InputManager.MenuCancel())
            {
                switch (currentState)
                {
                    case ShopState.Camo:
                        currentState = ShopState.Weapons;
                        InvokeEvent();
                        break;
                    case ShopState.Weapons:
                        currentState = ShopState.Category;
                        InvokeEvent();
                        break;
                    case ShopState.Category:
                        if (onCancel != null)
                            onCancel();
                        break;
                }
            }
            else if (InputManager.MenuBack())
            {
                if (onCancel != null)
                    onCancel();
            }
        }

        /// <summary>
        /// Runs when the trial dialog closes; only Yes starts a purchase, for the player who
        /// answered.
        /// </summary>
        private void OnPurchaseDialog(DialogResult result, PlayerIndex whoPressed)
        {
            if (result == DialogResult.Yes)
            {
                PlatformInterface.Instance.TryBuy(whoPressed, Layout);
            }
        }

        /// <summary>
        /// Releases the pooled sound once, guarded by the null check, and clears both event fields
        /// so this control no longer holds its subscribers.
        /// </summary>
        public override void Dispose()
        {
            if (buySound != null)
            {
                buySound.Dispose();
                buySound = null;
            }

            onCancel = null;
            onChange = null;
            base.Dispose();
        }
    }
}
