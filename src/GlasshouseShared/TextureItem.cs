namespace GlasshouseShared
{
    /// <summary>
    /// A texture a level loads, under Content/Textures.
    /// </summary>
    public class TextureItem
    {
        public string Name { get; set; }
    }
}
