/*
 * Contract for a scene: initialize it from parent data, update it with a bool result, and add
 * render requests.
 */
using Sce.PlayStation.Core;

namespace Rat {
    public interface IScene {
        void Initialize(object parentData);
        bool Update();
        void AddRenderRequest();
    }
}
