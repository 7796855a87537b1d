// Stand-in for Microsoft XNA Framework 3.1: the Graphics enumerations the game names.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum Blend
    {
        Zero = 1,
        One = 2,
        SourceAlpha = 16,
        InverseSourceAlpha = 32
    }

    public enum BlendFunction
    {
        Add = 1,
        Subtract = 2,
        ReverseSubtract = 3,
        Min = 4,
        Max = 5
    }

    [Flags]
    public enum ClearOptions
    {
        Target = 1,
        DepthBuffer = 2,
        Stencil = 4
    }

    [Flags]
    public enum CompilerOptions
    {
        None = 0
    }

    public enum CullMode
    {
        None = 1,
        CullClockwiseFace = 2,
        CullCounterClockwiseFace = 3
    }

    public enum DepthFormat
    {
        Unknown = -1,
        Depth15Stencil1 = 56,
        Depth16 = 54,
        Depth24 = 51,
        Depth24Stencil4 = 50,
        Depth24Stencil8 = 48,
        Depth24Stencil8Single = 49,
        Depth32 = 52
    }

    public enum DeviceType
    {
        Hardware = 1,
        Reference = 2,
        NullReference = 4
    }

    public enum ImageFileFormat
    {
        Bmp = 0,
        Jpg = 1,
        Png = 3
    }

    public enum PrimitiveType
    {
        PointList = 1,
        LineList = 2,
        LineStrip = 3,
        TriangleList = 4,
        TriangleStrip = 5,
        TriangleFan = 6
    }

    [Flags]
    public enum QueryUsages
    {
        None = 0
    }

    public enum RenderTargetUsage
    {
        DiscardContents = 0,
        PreserveContents = 1,
        PlatformContents = 2
    }

    public enum ResourceType
    {
        DepthStencilBuffer = 1,
        Texture2D = 3,
        RenderTarget = 8
    }

    public enum SaveStateMode
    {
        None = 0,
        SaveState = 1
    }

    public enum SetDataOptions
    {
        None = 0,
        Discard = 1,
        NoOverwrite = 2
    }

    public enum ShaderProfile
    {
        PS_1_1 = 0,
        PS_2_0 = 5,
        PS_3_0 = 8,
        VS_1_1 = 9,
        VS_2_0 = 10,
        VS_3_0 = 13,
        Unknown = 15
    }

    public enum SpriteBlendMode
    {
        None = 0,
        AlphaBlend = 1,
        Additive = 2
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 256
    }

    public enum SpriteSortMode
    {
        Deferred = 0,
        Immediate = 1,
        Texture = 2,
        BackToFront = 3,
        FrontToBack = 4
    }

    public enum SurfaceFormat
    {
        Unknown = -1,
        Color = 1,
        Single = 25,
        HalfSingle = 36
    }

    [Flags]
    public enum TextureUsage
    {
        None = 0,
        AutoGenerateMipMap = 1024,
        Linear = 1073741824
    }
}
