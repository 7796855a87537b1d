namespace GlasshouseEngine.Managers
{
    /// <summary>
    /// The techniques of the LineRendering shader, by name.
    /// </summary>
    public enum LineManagerRenderTechnique
    {
        BasicLineRendering,
        SmokeyLineRendering
    }
}
