using System;
using System.Collections.Generic;
using Quasar.ContentPipeline;
using Quasar.Global;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace FiringRange2.Logic
{
    /// <summary>
    /// Short and long range spawn positions for NPCs
    /// </summary>
    static class ScenarioPositionManager
    {
        /// <summary>
        /// Represents a spawn position for NPCs
        /// </summary>
        public class ScenarioPosition
        {
            private Vector2 position;
            /// <summary>
            /// Center position for the NPC
            /// </summary>
            public Vector2 Position
            {
                get { return position; }
            }

            private float rotation;
            /// <summary>
            /// Default rotation of the NPC, in radians
            /// </summary>
            public float Rotation
            {
                get { return rotation; }
            }

            public static ScenarioPosition ParseXml(XElement xe)
            {
                return new ScenarioPosition() {
                    position = xe.ParseVector2Attribute("position"),
                    rotation = xe.ParseFloatAttribute("rotation") * 0.017453292f
                };
            }
        }

        private static List<ScenarioPosition> shortRangePositions = new List<ScenarioPosition>();
        private static List<ScenarioPosition> longRangePositions = new List<ScenarioPosition>();

        /// <summary>
        /// Randomly returns a position option for nearby NPCs
        /// </summary>
        /// <returns>Short range position</returns>
        public static ScenarioPosition GetRandomShortPosition()
        {
            // Picks from whatever list was loaded; behaviour when the list is empty depends on
            // PickOne.
            return GameMath.Random.PickOne<ScenarioPosition>(shortRangePositions);
        }

        /// <summary>
        /// Randomly returns a position option for distant NPCs
        /// </summary>
        /// <returns>Long range position</returns>
        public static ScenarioPosition GetRandomLongPosition()
        {
            return GameMath.Random.PickOne<ScenarioPosition>(longRangePositions);
        }

        /// <summary>
        /// Loads both range lists once on first use; each needs a ShortRange and LongRange element
        /// in the root, or the loop throws on a null element.
        /// </summary>
        static ScenarioPositionManager()
        {
            XmlSource src = Engine.ContentManager.Load<XmlSource>("ScenarioPositions");
            XDocument doc = XDocument.Parse(src.XmlCode);

            XElement shortRange = doc.Root.Element("ShortRange");
            foreach(XElement xpos in shortRange.Elements())
            {
                // Every child element is taken as a position regardless of its tag name.
                ScenarioPosition pos = ScenarioPosition.ParseXml(xpos);
                shortRangePositions.Add(pos);
            }

            XElement longRange = doc.Root.Element("LongRange");
            foreach(XElement xpos in longRange.Elements())
            {
                ScenarioPosition pos = ScenarioPosition.ParseXml(xpos);
                longRangePositions.Add(pos);
            }
        }
    }
}
