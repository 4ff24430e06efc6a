/*
 * Extends the XBLIG high-score entry with a level, a score and a range, and carries those three
 * values through each persistence path shown here: a semicolon-separated text form
 * (DoEncode/DoDecode), a binary form (Write/Read) and a checksum. Each override runs the base
 * version first and handles its own fields after the base ones, so the field order in encode and
 * decode, and in write and read, must stay matched. CompareTo orders entries by range, then score,
 * then level, then the base comparison, and Highscore.ReverseOrder flips each of the first three
 * tiers.
 */
namespace FiringRange2.Scores
{
    using System;
    using System.IO;
    using System.Text;
    using FiringRange2.Logic.Mode.Arcade;
    using Microsoft.Xna.Framework;
    using Quasar.GameUtils.Game;
    using Quasar.GameUtils.Scores;
    using Quasar.GameUtils.XBLIG.Scores;
    using Quasar.Global;

    /// <summary>
    /// High score.
    /// </summary>
    internal class GameHighscore : XBLIGHighscore, IComparable<GameHighscore>, IEquatable<GameHighscore>
    {
        #region Accessors properties
        public int Level
        {
            get
            {
                return level;
            }
        }

        public long Score
        {
            get
            {
                return score;
            }
        }

        public ArcadePersistentGameData.Ranges Range
        {
            get
            {
                return range;
            }
        }
        #endregion

        #region Data fields
        /// <summary>
        /// Level, score and range are set only by the full constructor, DoDecode or Read.
        /// </summary>
        private int level;
        private long score;
        private ArcadePersistentGameData.Ranges range;

        /// <summary>
        /// Leaves level, score and range at their default of zero until DoDecode or Read fills
        /// them.
        /// </summary>
        public GameHighscore()
            : base()
        {
        }

        public GameHighscore(string gamertag, DateTime when, int level, long score, ArcadePersistentGameData.Ranges range, bool IsLocal)
            : base(gamertag, when, IsLocal)
        {
            this.level = level;
            this.score = score;
            this.range = range;
        }
        #endregion

        #region Encoding and decoding
        protected override void DoEncode(StringBuilder sb)
        {
            base.DoEncode(sb);

            // DoDecode reads level, score and range from indexes 2, 3 and 4 of the split data, so
            // the base encoding must fill indexes 0 and 1.
            sb.Append(";");

            sb.AppendNumber(level);

            sb.Append(";");

            sb.AppendNumber(score);
            sb.Append(";");

            // The range is stored as its underlying int and cast back when decoded.
            sb.AppendNumber((int)range);
        }

        public override long CheckSum
        {
            get
            {
                // Mixes score, level, range, timestamp ticks and the gamer-name hash using integer
                // arithmetic. For example, score 1000, level 2 and range 1 give 1000 * 3 / 7 = 428
                // before the time and name terms are added.
                return score * (level + (int)range) / 7 + When.Ticks / 13687124537 + Gamer.GetHashCode() / 4;
            }
        }

        protected override bool DoDecode(string[] data)
        {
            bool success = base.DoDecode(data);

            if (!success)
            {
                return false;
            }
            else
            {
                int index = 2;

                // Fewer than five parts returns false and leaves this entry's own fields
                // unchanged.
                if (data.Length < index + 3)
                {
                    return false;
                }

                level = data[index].ParseInt();
                score = data[index + 1].ParseLong();
                range = (ArcadePersistentGameData.Ranges)data[index + 2].ParseInt();

                return true;
            }
        }
        #endregion

        #region Read/write
        /// <summary>
        /// The layout after the base data is int level, long score, int range (4 + 8 + 4 bytes),
        /// which Read must consume in the same order.
        /// </summary>
        public override void Write(BinaryWriter wr)
        {
            base.Write(wr);

            // 2
            wr.Write(this.level);

            // 3
            wr.Write(this.score);

            // 4
            wr.Write((int)range);
        }

        public override bool Read(BinaryReader rd)
        {
            // When the base read fails, nothing more is read from the stream.
            bool success = base.Read(rd);

            if (!success)
            {
                return false;
            }
            else
            {
                // 2
                this.level = rd.ReadInt32();

                // 3
                this.score = rd.ReadInt64();

                // 4
                this.range = (ArcadePersistentGameData.Ranges)rd.ReadInt32();

                return true;
            }
        }
        #endregion

        #region Comparison
        public int CompareTo(GameHighscore ghs)
        {
            if (ghs == null)
            {
                // A null argument sorts after this entry.
                return -1;
            }

            // In normal order a larger range value sorts first. If the other entry has range 1 and
            // this one range 0, the result is 1, so this entry goes after it.
            if (ghs.range > range)
            {
                if (!Highscore.ReverseOrder)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else if (ghs.range < range)
            {
                if (!Highscore.ReverseOrder)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            // Within the same range, a higher score sorts first unless ReverseOrder is set, e.g.
            // 5000 ahead of 3000.
            if (ghs.score > score)
            {
                if (!Highscore.ReverseOrder)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else if (ghs.score < score)
            {
                if (!Highscore.ReverseOrder)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            // Equal scores are split by level, with higher levels first in normal order.
            if (ghs.level > level)
            {
                if (!Highscore.ReverseOrder)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else if (ghs.level < level)
            {
                if (!Highscore.ReverseOrder)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            // Entries equal on range, score and level fall back to the base ordering.
            return base.CompareTo(ghs);
        }

        public bool Equals(GameHighscore whs)
        {
            if (whs == null)
            {
                return false;
            }

            // Equality needs all three game fields and the base fields to match.
            return whs.range == this.range && whs.level == this.level && whs.score == score && base.Equals(whs);
        }
        #endregion
    }
}
