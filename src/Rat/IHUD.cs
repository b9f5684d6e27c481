/*
 * Contract for a HUD: set its colour, update it, and add its model requests to a request group.
 */
using Sce.PlayStation.Core;

namespace Rat {
    public interface IHUD {
        void SetColor(Vector4 color);
        void Update();
        void AddModelRequest(Rat.RequestGroup requestGroup);
    }
}
