/*
 * Tracks the player's money and which weapons and camouflage skins are unlocked and selected, and
 * stores them as XML in the player's storage. Three nested types mirror the SkinManager catalogue:
 * a category holds its weapons, and each weapon holds an entry for every global skin. Each level
 * has LoadData, SaveData and ClearData methods, which the outer class drives recursively. The
 * constructor builds defaults for categories 0 to 3, then requests a read that loads the main
 * file, falls back to the backup, or clears everything to defaults. Purchases check unlock state
 * and price against money, and saving copies the current file to the backup before writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static FiringRange2.Logic.Stage.Weapon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar;
using Quasar.GameUtils.Storage;
using Quasar.Global;

namespace FiringRange2.Logic.Mode.Arcade
{
    internal class UnlockData
    {
        /// <summary>
        /// ResetData deletes both of these files.
        /// </summary>
        private const string SAVE_FILE = "unlock_data.xml";
        private const string BACKUP_FILE = "unlock_backup.xml";

        public class WeaponCategoryUnlockData
        {
            /// <summary>
            /// weaponList keeps catalogue order and drives indexing and saving, while weapons maps
            /// the same entries by name for LoadData and ClearData. Both collections must hold the
            /// same objects.
            /// </summary>
            private List<WeaponUnlockData> weaponList = new List<WeaponUnlockData>();
            private Dictionary<string, WeaponUnlockData> weapons =
                new Dictionary<string, WeaponUnlockData>();
            /// <summary>
            /// Throws if the category has no weapons or if the index was set out of range.
            /// </summary>
            public WeaponUnlockData CurrentWeapon { get { return weaponList[ currentWeaponIndex ]; } }
            private WeaponTypes weaponCategory;
            private int currentWeaponIndex;
            public int CurrentWeaponIndex { get { return currentWeaponIndex; } }

            public WeaponCategoryUnlockData(WeaponTypes weaponCategory)
            {
                this.weaponCategory = weaponCategory;
                // The local variable shadows the field. Entries go into this.weaponList, so each
                // weapon's index is its catalogue position. With several defaults the last one
                // becomes current; with none, index 0 stays current. Duplicate names make the
                // dictionary Add throw.
                var weaponList = SkinManager.GetWeapons(weaponCategory);

                WeaponUnlockData w;
                foreach(var weapon in weaponList)
                {
                    w = new WeaponUnlockData(weapon);
                    if (weapon.IsDefault)
                        currentWeaponIndex = this.weaponList.Count;
                    this.weaponList.Add(w);
                    weapons.Add(weapon.Name, w);
                }
            }

            public WeaponUnlockData GetWeapon(int index)
            {
                return weaponList[index];
            }

            public WeaponUnlockData GetWeapon(SkinManager.WeaponData weapon)
            {
                // Matches with == against catalogue objects, so the argument must come from
                // SkinManager. Returns null when the weapon is not in this category.
                foreach(var w in weaponList)
                    if (w.Weapon == weapon)
                        return w;
                return null;
            }
            public int  WeaponCount{ get { return weaponList.Count; } }
            /// <summary>
            /// There is no range check: an index outside 0 to WeaponCount-1 only fails later, when
            /// CurrentWeapon is read.
            /// </summary>
            public void SetCurrent(int index)
            {
                currentWeaponIndex = index;
            }

            /// <summary>
            /// Searches by reference. An entry that is not in this category leaves the current
            /// index unchanged.
            /// </summary>
            public void SetCurrent(WeaponUnlockData weapon)
            {
                for (int i = 0; i < weaponList.Count; ++i)
                {
                    if (weaponList[i] == weapon)
                    {
                        currentWeaponIndex = i;
                        return;
                    }
                }
            }

            public void LoadData(System.Xml.Linq.XElement xe)
            {
                // The current attribute names the selected weapon. Each child element is named
                // after a weapon and looked up in the dictionary, so an unknown name throws, and
                // the catch in TryLoad turns that into a failed load. Weapons absent from the XML
                // keep their present state.
                var currentName = XDocHelper.GetAttribute(xe, "current");
                
                foreach (var weapon in xe.Elements())
                {
                    var weaponName = weapon.Name.LocalName;
                    weapons[weaponName].LoadData(weapon);
                    if (weaponName == currentName)
                        SetCurrent(weapons[weaponName]);
                }
            }

            public void SaveData(System.Xml.Linq.XElement xe)
            {
                // Writes the current weapon's name, plus one child per weapon in list order, which
                // is the shape LoadData reads back. Weapon names become XML element names, so they
                // must be valid XML names.
                XDocHelper.SetAttribute(xe,"current", CurrentWeapon.Name);
                
                foreach (var weapon in weaponList)
                {
                    var weaponXE = new System.Xml.Linq.XElement(weapon.Name);
                    weapon.SaveData(weaponXE);
                    xe.Add(weaponXE);
                }
            }

            public void ClearData()
            {
                // Re-queries the catalogue and resets each entry by name. If no weapon is marked
                // default, the current index is left as it was.
                var weaponList = SkinManager.GetWeapons(weaponCategory);

                foreach (var weapon in weaponList)
                {
                    weapons[weapon.Name].ClearData();
                    if (weapon.IsDefault)
                        SetCurrent(weapons[weapon.Name]);
                }
            }
        }


        public class WeaponUnlockData
        {
            /// <summary>
            /// Each weapon gets an entry for every skin in SkinManager.Skins, using the same
            /// list-plus-dictionary pairing as the category type.
            /// </summary>
            private List<WeaponSkinUnlockData> skinList = new List<WeaponSkinUnlockData>();
            private Dictionary<string, WeaponSkinUnlockData> skins = new Dictionary<string, WeaponSkinUnlockData>();
            private SkinManager.WeaponData weaponData;
            public SkinManager.WeaponData Weapon { get { return weaponData; } }

            private bool isUnlocked;
            public bool IsUnlocked { get { return isUnlocked; } }
            public int Price { get { return weaponData.Price; } }
            public string Name { get { return weaponData.Name; } }
            public string Description { get { return weaponData.Description; } }
            public WeaponSkinUnlockData CurrentSkin {get {return skinList[currentSkinIndex];}}
            private int currentSkinIndex;
            public int CurrentSkinIndex { get { return currentSkinIndex; } }

            public WeaponUnlockData(SkinManager.WeaponData wd)
            {
                weaponData = wd;
                // Default weapons start unlocked. The default skin's position becomes the current
                // index, with the same last-default-wins rule as the category constructor.
                isUnlocked = wd.IsDefault;

                WeaponSkinUnlockData sd;

                foreach(var skin in SkinManager.Skins)
                {
                    sd = new WeaponSkinUnlockData(skin);
                    if (skin.IsDefault)
                        currentSkinIndex = skinList.Count;
                    skins.Add(skin.Name, sd);
                    skinList.Add(sd);
                }
            }

            public void Unlock()
            {
                isUnlocked = true;
            }

            public WeaponSkinUnlockData GetCamo(int index)
            {
                return skinList[index];
            }

            public int CamoCount { get { return skinList.Count; } }
            public void SetCurrent(WeaponSkinUnlockData current)
            {
                for (int i = 0; i < skinList.Count; ++i)
                {
                    if (skinList[i] == current)
                    {
                        currentSkinIndex = i;
                        return;
                    }
                }
            }
            public void SetCurrent(int index)
            {
                currentSkinIndex = index;
            }

            public void LoadData(System.Xml.Linq.XElement xe)
            {
                // Reads this weapon's unlocked flag and current skin name, then loads each skin
                // child by name. An unknown skin name throws and aborts the whole load.
                isUnlocked = XDocHelper.ParseBoolAttribute(xe,"unlocked");
                var currentName = XDocHelper.GetAttribute( xe, "current" );

                foreach (var skin in xe.Elements())
                {
                    var skinName = skin.Name.LocalName;
                    skins[skinName].LoadData(skin);
                    if (skinName == currentName)
                        SetCurrent(skins[skinName]);
                }
            }

            public void SaveData(System.Xml.Linq.XElement xe)
            {
                XDocHelper.SetBoolAttribute(xe, "unlocked", isUnlocked);
                XDocHelper.SetAttribute(xe, "current", CurrentSkin.Name);

                foreach (var skin in skinList)
                {
                    var skinXE = new System.Xml.Linq.XElement(skin.Name);
                    skin.SaveData(skinXE);
                    xe.Add(skinXE);
                }
            }

            /// <summary>
            /// Restores catalogue defaults: the weapon is unlocked only if it is a default weapon,
            /// every skin is reset, and the default skin is selected again.
            /// </summary>
            public void ClearData()
            {
                isUnlocked = weaponData.IsDefault;
                foreach (var skin in SkinManager.Skins)
                {
                    skins[skin.Name].ClearData();
                    if (skin.IsDefault)
                        SetCurrent(skins[skin.Name]);
                }
            }
        }

        public class WeaponSkinUnlockData
        {
            private SkinManager.ObjectSkin skin;
            public SkinManager.ObjectSkin Skin { get { return skin; } }
            public string Name { get { return skin.Name; } }
            private bool isUnlocked;
            public bool IsUnlocked { get { return isUnlocked; } }
            public int Price { get { return skin.Price; } }
            public string Description { get { return skin.Description; } }
            public void Unlock() { isUnlocked = true;}

            public WeaponSkinUnlockData(SkinManager.ObjectSkin skin)
            {
                this.skin = skin;
                // Default skins are owned from the start, so they never need buying.
                isUnlocked = skin.IsDefault;
            }

            public void SaveData(System.Xml.Linq.XElement xe)
            {
                XDocHelper.SetBoolAttribute(xe,"unlocked", isUnlocked);
            }

            public void LoadData(System.Xml.Linq.XElement xe)
            {
                isUnlocked = XDocHelper.ParseBoolAttribute( xe, "unlocked");
            }

            public void ClearData()
            {
                isUnlocked = skin.IsDefault;
            }
        }


        private Dictionary<WeaponTypes, WeaponCategoryUnlockData> weaponCategories =
            new Dictionary<WeaponTypes, WeaponCategoryUnlockData>();
        private long money;
        public long Money { get { return money; } }
        private PlayerIndex playerIndex;
        /// <summary>
        /// Set only when a deferred write is posted, and cleared at the end of the Save callback.
        /// While it is set, every Save call returns early, including Save(true).
        /// </summary>
        private bool savePending;

        public UnlockData(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;

            // Entries for WeaponTypes 0 to 3 exist before the read request. TryLoad indexes this
            // dictionary with any parsed category other than WeaponTypes.Count.
            for (int weaponCategory=0; weaponCategory < 4; ++weaponCategory)
            {
                var wud = new WeaponCategoryUnlockData((WeaponTypes)weaponCategory);
                weaponCategories.Add((WeaponTypes)weaponCategory, wud);
            }
            // The Init callback either loads stored data or resets to defaults. Until it runs,
            // money is 0 and every entry holds its constructor default.
            StorageManager.Instance.Exec(playerIndex, Init, null, StorageManager.IOType.Read);
        }

        public WeaponCategoryUnlockData GetWeaponCategory(WeaponTypes category)
        {
            return weaponCategories[category];
        }

        public SkinManager.ObjectSkin GetWeaponCamo(SkinManager.WeaponData weapon)
        {
            // Walks from the category to the weapon entry to its current skin. GetWeapon returns
            // null for a weapon outside that category, and the chain then throws.
            return GetWeaponCategory(weapon.WeaponCategory).GetWeapon(weapon).CurrentSkin.Skin;

        }

        public bool CanBuyWeapon(WeaponUnlockData wud)
        {
            if (wud.IsUnlocked)
                return false;
            // A price equal to money is allowed: with 500 money, a weapon priced 500 can be
            // bought, leaving 0. Items that are already unlocked are refused.
            if (wud.Price > money)
                return false;
            return true;
        }

        public bool CanBuyCamo(WeaponSkinUnlockData wud)
        {
            if (wud.IsUnlocked)
                return false;
            if (wud.Price > money)
                return false;
            return true;
        }

        public void SetCurrentWeapon(WeaponCategoryUnlockData category, WeaponUnlockData weapon)
        {
            category.SetCurrent(weapon);
        }

        public void SetCurrentCamo(WeaponUnlockData weapon, WeaponSkinUnlockData camo)
        {
            weapon.SetCurrent(camo);
        }

        /// <summary>
        /// Deducts the price and unlocks the item in memory only; persisting it is left to a Save
        /// call.
        /// </summary>
        public bool BuyWeapon(WeaponUnlockData wud)
        {
            if (!CanBuyWeapon(wud)) return false;
            money -= wud.Price;
            wud.Unlock();
            return true;
        }

        public bool BuyCamo(WeaponSkinUnlockData wud)
        {
            if (!CanBuyCamo(wud)) return false;
            money -= wud.Price;
            wud.Unlock();
            return true;
        }

        public void Save(bool now)
        {
            //If a Save is Pending, don't even check: savePending == true ==> we are NOT in a trial (c.f. below)
            if (savePending) return;

            if (Quasar.GameUtils.Game.PlatformInterface.Instance.IsTrial)
            {
                //Nothing is saved during a trial, so data stored by a full version are not overwritten.
                return;
            }

            // The now flag picks StorageManager.Exec. Otherwise the write is posted, and
            // savePending blocks further requests until the callback finishes.
            if (now)
                StorageManager.Instance.Exec(playerIndex, Save, null, StorageManager.IOType.Write);
            else
            {
                savePending = true;
                StorageManager.Instance.Post(playerIndex, Save, null, StorageManager.IOType.Write);
            }
        }

        private void Init(StorageContainer container, object parameters)
        {
            if (container != null)
            {
                bool loaded = false;

                // The main file is tried first, then the backup. Only if both fail does the state
                // fall back to defaults, and a null container also means defaults.
                loaded = TryLoad( container, SAVE_FILE );
                if (!loaded)
                    loaded = TryLoad( container, BACKUP_FILE );

                if (!loaded)
                    Init();
            }
            else
                Init();
        }

        private bool TryLoad( StorageContainer container, string fileName )
        {
            try
            {
                // A missing file returns false without touching state. Any exception, whether from
                // parsing or from an unknown category, weapon or skin name, is caught and also
                // returns false, which lets Init try the backup and then the defaults.
                if (container.FileExists(fileName))
                {
                    using (var stream = container.OpenFile(fileName, FileMode.Open))
                    {
                        var doc = System.Xml.Linq.XDocument.Load(stream);
                        // Money is read before the Weapons element is checked, so a file without
                        // Weapons returns false with money already set.
                        money = XDocHelper.ParseLongAttribute(doc.Root, "money"); 
                        var xe = doc.Root.Element("Weapons");
                        if (xe == null) return false;

                        WeaponTypes category;
                        foreach (var cat in xe.Elements())
                        {
                            category = SkinManager.ParseWeaponCategory(cat.Name.LocalName);
                            // Elements whose names ParseWeaponCategory maps to WeaponTypes.Count
                            // are skipped rather than failing the load.
                            if (category != WeaponTypes.Count)
                                weaponCategories[category].LoadData(cat);
                        }
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        private void Save(StorageContainer container, object parameters)
        {
            if (container != null)
            {
                try
                {
                    //Move Save to Backup
                    try
                    {
                        // Copies the existing save into the backup in 1024-byte chunks, and Create
                        // truncates any older backup. Failures here are swallowed, so the new save
                        // is still attempted.
                        if (container.FileExists(SAVE_FILE))
                        {
                            using (var src = container.OpenFile(SAVE_FILE, FileMode.Open))
                            using (var dest = container.OpenFile(BACKUP_FILE, FileMode.Create))
                            {
                                byte[] buffer = new byte[1024];
                                int bytesRead = 0;
                                do
                                {
                                    bytesRead = src.Read(buffer, 0, 1024);
                                    if (bytesRead > 0)
                                        dest.Write(buffer, 0, bytesRead);
                                } while (bytesRead > 0);
                                dest.Close();
                                src.Close();
                            }
                        }
                    }
                    catch { }


                    var doc = new System.Xml.Linq.XDocument();
                    var saveElement = new System.Xml.Linq.XElement("Unlock");
                    // save_date stores DateTime.Now ticks; TryLoad never reads it back.
                    DateTime date = DateTime.Now;
                    XDocHelper.SetLongAttribute(saveElement,"save_date", date.Ticks);
                    XDocHelper.SetLongAttribute(saveElement, "money", money);
                    var xe = new System.Xml.Linq.XElement("Weapons");
                    foreach (var cat in weaponCategories)
                    {
                        // Category elements are named by GetWeaponCategoryText, the counterpart of
                        // the ParseWeaponCategory call in TryLoad.
                        var catXE = new System.Xml.Linq.XElement(SkinManager.GetWeaponCategoryText(cat.Key));
                        cat.Value.SaveData(catXE);
                        xe.Add(catXE);
                    }
                    saveElement.Add(xe);
                    doc.Add(saveElement);

                    // Create truncates the main file before writing, which is why the backup copy
                    // is made first.
                    using (var fileStream = container.OpenFile( SAVE_FILE, FileMode.Create ))
                    {
                        doc.Save(fileStream);
                        fileStream.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            // Cleared even when the container is null or the write failed, so later saves are not
            // blocked.
            savePending = false;
        }

        private void Init()
        {
            foreach (var weaponCategory in weaponCategories)
            {
                weaponCategory.Value.ClearData();
            }
            money = 0;
        }

        public void IncMoney(int amount)
        {
            // Each change schedules a deferred save, and savePending collapses repeated requests
            // while one is outstanding.
            money += amount;
            Save(false);
        }

        public static void ResetData(PlayerIndex playerIndex)
        {
            // Deletes both files through a write request. The in-memory data of any live
            // UnlockData is not reset here.
            StorageManager.Instance.Exec(playerIndex, ResetData, null, StorageManager.IOType.Write);
        }

        private static void ResetData(StorageContainer container, object parameters)
        {
            if (container != null)
            {
                try
                {
                    if (container.FileExists(SAVE_FILE))
                    {
                        container.DeleteFile(SAVE_FILE);
                    }
                    if (container.FileExists(BACKUP_FILE))
                    {
                        container.DeleteFile(BACKUP_FILE);
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    
    }

}
