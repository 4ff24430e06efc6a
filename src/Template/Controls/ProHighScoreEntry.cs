/*
 * Groups the four text meshes for position, gamertag, score and level.
 */
using Quasar.Meshes.Text;

namespace FiringRange2.Template.Controls
{
    struct ProHighScoreEntry
    {
        public TextMesh pos;
        public TextMesh gamertag;
        public TextMesh score;
        public TextMesh level;
    }
}
