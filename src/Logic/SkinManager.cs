/*
 * Builds a static catalogue of weapons and player skins from the "Skins" XML content, loaded once
 * by the static constructor before the first use of any member. Each child of Weapons is a
 * category element named like a WeaponTypes value, and each of its children becomes a WeaponData.
 * Those are stored both in a per-category list and in one name index that spans every category.
 * Each child of Skins becomes an ObjectSkin, stored in a list in document order and in a name
 * index. Name lookups return null for unknown names, while GetWeapons throws for a category that
 * had no element.
 */
using System;
using System.Collections.Generic;
using static FiringRange2.Logic.Stage.Weapon;
using Quasar.ContentPipeline;
using Quasar.Global;
using System.Xml.Linq;
using Quasar.Elements;
using Quasar.Language;
using Microsoft.Xna.Framework;

namespace FiringRange2.Logic
{
    /// <summary>
    /// Static manager for player skins and weapons
    /// </summary>
    static class SkinManager
    {
        /// <summary>
        /// Representation of a Weapon
        /// </summary>
        public class WeaponData
        {
            /// <summary>
            /// Comes from the parent category element; a category name that ParseWeaponCategory
            /// does not know yields WeaponTypes.Count here.
            /// </summary>
            private WeaponTypes weaponCategory;
            /// <summary>
            /// Weapon category
            /// </summary>
            public WeaponTypes WeaponCategory
            {
                get { return weaponCategory; }
            }

            /// <summary>
            /// Keyed by the int value of WeaponTransformState, with one entry per child of
            /// Transforms; two children that map to the same state make Add throw while parsing.
            /// </summary>
            private Dictionary<int, WeaponTransform> weaponTransforms = new Dictionary<int, WeaponTransform>();
            /// <summary>
            /// Returns null when the XML gave no transform for this state, because TryGetValue
            /// leaves the out value at its default.
            /// </summary>
            public WeaponTransform GetWeaponTransform(WeaponTransformState state)
            {
                WeaponTransform transform;
                weaponTransforms.TryGetValue((int)state, out transform);
                return transform;
            }

            private WeaponAttributes attributes;
            public WeaponAttributes Attributes
            {
                get { return attributes; }
            }

            private WeaponShopAttributes shopAttributes;
            public WeaponShopAttributes ShopAttributes
            {
                get { return shopAttributes; }
            }

            private string name;
            /// <summary>
            /// (string) Name
            /// </summary>
            public string Name
            {
                get { return name; }
            }

            private string description;
            /// <summary>
            /// (string) LanguagePackage code on Description
            /// </summary>
            public string Description
            {
                get { return description; }
            }

            private bool isDefault;
            /// <summary>
            /// Is Default?
            /// </summary>
            public bool IsDefault
            {
                get { return isDefault; }
            }

            private int price;
            /// <summary>
            /// Price
            /// </summary>
            public int Price
            {
                get { return price; }
            }

            /// <summary>
            /// The weapon name is the element's own local name, not an attribute, so &lt;AK47
            /// price="..."&gt; gives name "AK47" and description key "WEAPON_AK47_NAME". A missing
            /// Transforms child makes the Elements call throw NullReferenceException.
            /// </summary>
            public static WeaponData ParseXml(WeaponTypes category, XElement xe)
            {
                WeaponData ret = new WeaponData();
                ret.weaponCategory = category;
                ret.name = xe.Name.LocalName;

                ret.attributes = WeaponAttributes.ParseXml(xe.Element("Attributes"));
                ret.shopAttributes = WeaponShopAttributes.ParseXml(xe.Element("ShopAttributes"));

                XElement trans = xe.Element("Transforms");
                foreach (XElement t in trans.Elements())
                {
                    // The switch always overwrites this; default shares the Standard case, so any
                    // unrecognised child name is stored as Standard.
                    WeaponTransformState state = WeaponTransformState.Standard;
                    switch(t.Name.LocalName)
                    {
                        default:
                        case "Standard": state = WeaponTransformState.Standard; break;
                        case "Zoom": state = WeaponTransformState.Zoom; break;
                        case "Reload": state = WeaponTransformState.Reload; break;
                        case "ReloadFinished": state = WeaponTransformState.ReloadFinished; break;
                    }

                    // The three components go to yaw, pitch and roll in that order and are used as
                    // radians with no degree conversion.
                    Vector3 rot = t.ParseVector3Attribute("rotation");
                    ret.weaponTransforms.Add((int)state, 
                    new WeaponTransform(t.ParseVector3Attribute("position"), 
                            Quaternion.CreateFromYawPitchRoll(rot.X,rot.Y,rot.Z)));
                }

                ret.isDefault = xe.ParseBoolAttribute("isDefault");
                // Built after name is set, because the key depends on it.
                ret.description = "WEAPON_" + ret.name.ToUpper() + "_NAME";
                ret.price = xe.ParseIntAttribute("price");
                
                return ret;
            }
        }

        /// <summary>
        /// Immutable pose for a weapon in one WeaponTransformState, with both values fixed by the
        /// constructor.
        /// </summary>
        public class WeaponTransform
        {
            private Vector3 position;
            public Vector3 Position
            {
                get { return position; }
            }

            private Quaternion rotation;
            public Quaternion Rotation
            {
                get { return rotation; }
            }

            public WeaponTransform(Vector3 position, Quaternion rotation)
            {
                this.position = position;
                this.rotation = rotation;
            }
        }

        /// <summary>
        /// Weapon Attributes
        /// </summary>
        public class WeaponAttributes
        {
            /// <summary>
            /// Values read from an Attributes element by ParseXml below; XML attribute names differ
            /// from field names, e.g. clip fills clipSize and zoom fills zoomFactor.
            /// </summary>
            private bool isAuto;
            public bool IsAuto
            {
                get { return isAuto; }
            }

            private bool isSniper;
            public bool IsSniper
            {
                get { return isSniper; }
            }

            private int clipSize;
            public int ClipSize
            {
                get { return clipSize; }
            }

            private int reloadTime;
            public int ReloadTime
            {
                get { return reloadTime; }
            }

            private int shootTime;
            public int ShootTime
            {
                get { return shootTime; }
            }

            private float sway;
            public float Sway
            {
                get { return sway; }
            }

            private float zoomedSway;
            public float ZoomedSway
            {
                get { return zoomedSway; }
            }

            private float zoomFactor;
            public float ZoomFactor
            {
                get { return zoomFactor; }
            }

            private float zoomSpeed;
            public float ZoomSpeed
            {
                get { return zoomSpeed; }
            }

            /// <summary>
            /// Only zoom_speed passes a fallback (0.9f) as a second argument to its parse call.
            /// </summary>
            public static WeaponAttributes ParseXml(XElement xe)
            {
                return new WeaponAttributes()
                {
                    clipSize = xe.ParseIntAttribute("clip"),
                    isAuto = xe.ParseBoolAttribute("is_auto"),
                    isSniper = xe.ParseBoolAttribute("is_sniper"),
                    reloadTime = xe.ParseIntAttribute("reload"),
                    shootTime = xe.ParseIntAttribute("shoot_time"),
                    sway = xe.ParseFloatAttribute("sway"),
                    zoomedSway = xe.ParseFloatAttribute("zoom_sway"),
                    zoomFactor = xe.ParseFloatAttribute("zoom"),
                    zoomSpeed = xe.ParseFloatAttribute("zoom_speed", 0.9f)
                };
            }
        }

        /// <summary>
        /// Read from a separate ShopAttributes element; its float reload is separate from the int
        /// reload in WeaponAttributes.
        /// </summary>
        public class WeaponShopAttributes
        {
            private float fireRate;
            public float FireRate
            {
                get { return fireRate; }
            }

            private float range;
            public float Range
            {
                get { return range; }
            }

            private float reload;
            public float Reload
            {
                get { return reload; }
            }

            public static WeaponShopAttributes ParseXml(XElement xe)
            {
                return new WeaponShopAttributes()
                {
                    fireRate = xe.ParseFloatAttribute("fire_rate"),
                    range = xe.ParseFloatAttribute("range"),
                    reload = xe.ParseFloatAttribute("reload")
                };
            }
        }

        /// <summary>
        /// Representation of a Skin
        /// </summary>
        public class Skin
        {
            /// <summary>
            /// Base class with a protected constructor, so instances come only from subclasses that
            /// call parseXml through their own factory.
            /// </summary>
            private string name;
            /// <summary>
            /// (string) Name
            /// </summary>
            public string Name
            {
                get { return name; }
            }

            private string description;
            /// <summary>
            /// (string) LanguagePackage code on Description
            /// </summary>
            public string Description
            {
                get { return description; }
            }

            private bool isDefault;
            /// <summary>
            /// Is Default?
            /// </summary>
            public bool IsDefault
            {
                get { return isDefault; }
            }

            private int price;
            /// <summary>
            /// Price
            /// </summary>
            public int Price
            {
                get { return price; }
            }

            protected Skin() { }

            /// <summary>
            /// Unlike WeaponData, the name comes from a name attribute; description is "SKIN_" plus
            /// the upper-cased name, e.g. "Desert" gives "SKIN_DESERT", without the "_NAME" suffix
            /// weapons use.
            /// </summary>
            protected virtual void parseXml(XElement xe)
            {
                name = xe.GetAttribute("name");
                description = "SKIN_" + name.ToUpper();
                isDefault = xe.ParseBoolAttribute("isDefault");
                price = xe.ParseIntAttribute("price");
            }
        }

        public class ObjectSkin : Skin
        {
            private string texture;
            public string Texture
            {
                get { return texture; }
            }

            private string shader;
            public string Shader
            {
                get { return shader; }
            }

            public ObjectSkin() : base() { }

            /// <summary>
            /// The base call must run first so the shared fields are filled before the texture and
            /// shader attributes are added.
            /// </summary>
            protected override void parseXml(XElement xe)
            {
                base.parseXml(xe);
                texture = xe.GetAttribute("texture");
                shader = xe.GetAttribute("shader");
            }

            /// <summary>
            /// Creates the skin and fills it through the virtual parseXml, so the override runs.
            /// </summary>
            public static ObjectSkin ParseXml(XElement xe)
            {
                ObjectSkin ret = new ObjectSkin();
                ret.parseXml(xe);
                return ret;
            }
        }

        /// <summary>
        /// Cast to int for the weaponTransforms keys, so Standard through ReloadFinished map to 0
        /// through 3.
        /// </summary>
        public enum WeaponTransformState
        {
            Standard,
            Zoom,
            Reload,
            ReloadFinished
        }

        /// <summary>
        /// The 5 and 10 are only initial capacities; both dictionaries grow as entries are added.
        /// </summary>
        private static Dictionary<WeaponTypes, List<WeaponData>> weapons = new Dictionary<WeaponTypes, List<WeaponData>>(5);
        private static Dictionary<string, WeaponData> weaponNames = new Dictionary<string, WeaponData>(10);

        /// <summary>
        /// Skins hands out this same list, so a caller that changes it changes the manager's list
        /// but not skinNames.
        /// </summary>
        private static List<ObjectSkin> skins = new List<ObjectSkin>();
        private static Dictionary<string, ObjectSkin> skinNames = new Dictionary<string, ObjectSkin>();
        public static List<ObjectSkin> Skins
        {
            get { return skins; }
        }

        public static ObjectSkin GetSkin(string name)
        {
            ObjectSkin skin;
            skinNames.TryGetValue(name, out skin);
            return skin;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a category that had no element in the XML;
        /// the list returned is the stored one, not a copy.
        /// </summary>
        public static List<WeaponData> GetWeapons(WeaponTypes category)
        {
            return weapons[category];
        }

        public static WeaponData GetWeapon(string name)
        {
            WeaponData data;
            weaponNames.TryGetValue(name, out data);
            return data;
        }

        /// <summary>
        /// Runs once, before first use of the class, with weapons parsed before skins. Any
        /// exception here, such as a missing Weapons or Skins element or a duplicate name, surfaces
        /// as TypeInitializationException, and the class stays unusable afterwards.
        /// </summary>
        static SkinManager()
        {
            XmlSource src = Engine.ContentManager.Load<XmlSource>("Skins");
            XDocument doc = XDocument.Parse(src.XmlCode);

            XElement wpns = doc.Root.Element("Weapons");
            foreach (XElement xwc in wpns.Elements())
            {
                // Unknown category names all map to WeaponTypes.Count, so a second unknown
                // category makes weapons.Add throw.
                WeaponTypes wpnCategory = ParseWeaponCategory(xwc.Name.LocalName);
                List<WeaponData> weaponList = new List<WeaponData>();
                weapons.Add(wpnCategory, weaponList);
                foreach(XElement xwpn in xwc.Elements())
                {
                    WeaponData weapon = WeaponData.ParseXml(wpnCategory, xwpn);
                    weaponList.Add(weapon);
                    // One index over all categories, so a weapon name must be unique across the
                    // whole file, not just within its category.
                    weaponNames.Add(weapon.Name, weapon);
                }
            }

            XElement sks = doc.Root.Element("Skins");
            foreach(XElement xsk in sks.Elements())
            {
                ObjectSkin skin = ObjectSkin.ParseXml(xsk);
                // Added to the index before the list, so a duplicate name throws before the list
                // gains the second skin.
                skinNames.Add(skin.Name, skin);
                skins.Add(skin);
            }
        }

        /// <summary>
        /// Returns the same strings ParseWeaponCategory accepts, so the four named categories
        /// round-trip; any other value, Count included, gives an empty string.
        /// </summary>
        public static string GetWeaponCategoryText(WeaponTypes category)
        {
            switch(category)
            {
                case WeaponTypes.Pistol: return "Pistol";
                case WeaponTypes.AssaultRifle: return "AssaultRifle";
                case WeaponTypes.SMG: return "SMG";
                case WeaponTypes.SniperRifle: return "SniperRifle";
                default: return "";
            }
        }

        /// <summary>
        /// Localised through Translate; the keys do not match the XML names, e.g. AssaultRifle uses
        /// "ASSAULT_RIFLE" and SniperRifle uses "SNIPER".
        /// </summary>
        public static string GetWeaponCategoryDescription(WeaponTypes category)
        {
            switch (category)
            {
                case WeaponTypes.Pistol: return "PISTOL".Translate();
                case WeaponTypes.AssaultRifle: return "ASSAULT_RIFLE".Translate();
                case WeaponTypes.SMG: return "SMG".Translate();
                case WeaponTypes.SniperRifle: return "SNIPER".Translate();
                default: return "";
            }
        }

        /// <summary>
        /// Exact, case-sensitive match; WeaponTypes.Count is returned as the marker for an
        /// unrecognised name.
        /// </summary>
        public static WeaponTypes ParseWeaponCategory(string text)
        {
            switch(text)
            {
                case "Pistol": return WeaponTypes.Pistol;
                case "SMG": return WeaponTypes.SMG;
                case "AssaultRifle": return WeaponTypes.AssaultRifle;
                case "SniperRifle": return WeaponTypes.SniperRifle;
            }
            return WeaponTypes.Count;
        }
    }
}
