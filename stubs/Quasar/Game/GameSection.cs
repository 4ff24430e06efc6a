// Stand-in for the Quasar engine's sections: a section owns scenes; the game updates the current one once a frame.
using System.Collections.Generic;

namespace Quasar.GameUtils.Sections
{
    public partial class GameSection
    {
        private readonly List<Scene> scenes = new List<Scene>();

        public GameSection(int id)
        {
            Id = id;
        }

        /// <summary>The section's state id.</summary>
        public int Id { get; private set; }

        /// <summary>The scenes of the section, in the order they were added.</summary>
        public IList<Scene> Scenes { get { return scenes; } }

        /// <summary>True once InitSection has run, so a section is set up only once.</summary>
        internal bool Initialized { get; set; }

        /// <summary>The pass that draws the section's scenes on screen; nothing is drawn here.</summary>
        protected Quasar.Render.RenderPass2D mainRenderPass = new Quasar.Render.RenderPass2D(false);

        protected Quasar.Render.RenderPass2D MainRenderPass { get { return mainRenderPass; } }

        /// <summary>Adds a scene; the flag says whether it is drawn in the main pass (nothing is drawn here).</summary>
        public void AddScene(Scene scene, bool mainPass)
        {
            if (scene != null && !scenes.Contains(scene))
                scenes.Add(scene);
        }

        /// <summary>Adds a render process; nothing is rendered here.</summary>
        public void AddExtraRenderProcess(Quasar.Render.RenderProcess process)
        {
        }

        public virtual void InitSection()
        {
            initScenes();
            initRenderProcesses();
        }

        protected virtual void initScenes() { }
        protected virtual void initRenderProcesses() { }

        /// <summary>The section's own logic, once a frame.</summary>
        public virtual void MainLoop() { }

        /// <summary>Updates the enabled scenes of the section, once a frame after MainLoop.</summary>
        internal void UpdateScenes()
        {
            foreach (Scene scene in new List<Scene>(scenes))
                scene.Update();
        }

        /// <summary>Forgets the scenes; a section disposes the scenes it owns itself.</summary>
        public virtual void Dispose()
        {
            scenes.Clear();
        }
    }

    public partial class ExtraSection
    {
        public ExtraSection(Priority priority)
            : base(-1)
        {
            Priority = priority;
        }

        public Priority Priority { get; private set; }
    }

    /// <summary>Whether an extra section runs below or above the current section.</summary>
    public enum Priority { Below, Above }
}
