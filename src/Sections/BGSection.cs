/*
 * Holds a single background section. The static constructor creates it on first use of the type
 * and registers an engine dispose handler that releases it and clears Instance. The section sits
 * at Priority.Below and only adds the background scene.
 */
using Quasar.GameUtils.Sections;
using FiringRange2.Scenes;

namespace FiringRange2.Sections
{
	class BGSection : ExtraSection
	{
		private static BGSection instance;
		public static BGSection Instance { get { return instance; } }
		public static bool HasInstance { get { return instance != null; } }

		static BGSection()
		{
			instance = new BGSection();
			Quasar.Global.Engine.RegisterDisposeHandler(OnDispose);
		}

		private static void OnDispose()
		{
			instance.Dispose();
			instance = null;
		}

		public BGSection()
			: base(Priority.Below)
		{
		}

		public override void InitSection()
		{
			base.InitSection();
		}

		protected override void initScenes()
		{
			AddScene(BGScene.Instance, true);
		}
	}
}
