/*
 * Shared enums for horizontal and vertical alignment, zero-line placement and blending, each with
 * explicit values 0 to 2.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;

namespace Rat {
    public enum AlignH {
        Left   = 0,
        Center = 1,
        Right  = 2
    }
    public enum AlignV {
        Top    = 0,
        Center = 1,
        Bottom = 2
    }

    public enum ZeroLineH {
        Left   = 0,
        Center = 1,
        Right  = 2
    }
    public enum ZeroLineV {
        Top    = 0,
        Center = 1,
        Bottom = 2
    }

    /// <summary>
    /// None, alpha blending or additive blending.
    /// </summary>
    public enum BlendMode {
        None   = 0,
        Alpha  = 1,
        Add    = 2
    }
}
