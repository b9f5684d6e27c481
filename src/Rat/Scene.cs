/*
 * Base for scenes that can nest. Initialize forwards to initializeImpl. While SubScene is set,
 * Update and AddRenderRequest go to it instead of this scene, and Update returns false. When the
 * sub-scene's Update returns true it is cleared, and later calls reach updateImpl and
 * addRenderRequestImpl again. So each frame only the innermost active scene updates and draws.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

using Rat.Gra;


namespace Rat
{
    public abstract class Scene : IScene
    {
        /// ////////////////////////////////////////////////////////////////////
        IScene subScene = null;
        /// <summary>
        /// Scene never calls Initialize on a sub-scene, so whoever assigns one must do it, as
        /// Game.updateImpl does.
        /// </summary>
        protected IScene SubScene
        {
            get { return subScene; }
            set { subScene = value; }
        }
        protected Scene()
        { }
        public void Initialize(object parentData)
        {
            initializeImpl(parentData);
        }
        public bool Update()
        {
            if (SubScene != null)
            {
                // The frame on which a sub-scene ends still returns false here; updateImpl runs on
                // the next call.
                bool isEnded = SubScene.Update();
                if (isEnded == true)
                {
                    SubScene = null;
                }
                return false;
            }
            else
            {
                return updateImpl();
            }
        }
        public void AddRenderRequest()
        {
            if (SubScene != null)
            {
                SubScene.AddRenderRequest();
            }
            else
            {
                addRenderRequestImpl();
            }
        }

        /// ////////////////////////////////////////////////////////////////////
        protected abstract void initializeImpl(object parentData);
        protected abstract bool updateImpl();
        protected abstract void addRenderRequestImpl();
    }
}
