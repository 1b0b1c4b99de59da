// Stand-in for QuestPDF (not served by any registry here): the settings, the container and document
// interfaces, text styles and page sizes that the program calls, and nothing else.
using QuestPDF.Infrastructure;

namespace QuestPDF
{
    public static class Settings
    {
        /// <summary>Documents are refused until a license type is set.</summary>
        public static LicenseType? License { get; set; }
    }
}

namespace QuestPDF.Infrastructure
{
    public enum LicenseType
    {
        Community
    }

    /// <summary>A slot that takes exactly one element; the fluent methods fill it.</summary>
    public interface IContainer
    {
    }

    public interface IDocumentContainer
    {
        void Page(Action<Fluent.PageDescriptor> handler);
    }

    /// <summary>
    /// Unset values come from the page's default style, then from 12 pt black regular text.
    /// Each method returns a changed copy, so a shared style is never altered.
    /// </summary>
    public class TextStyle
    {
        internal float? Size;
        internal string? Color;
        internal int? Weight;
        internal bool? Italic;

        public TextStyle FontSize(float value) => Copy(s => s.Size = value);
        public TextStyle FontColor(string color) => Copy(s => s.Color = color);

        internal TextStyle Copy(Action<TextStyle> change)
        {
            var copy = (TextStyle)MemberwiseClone();
            change(copy);
            return copy;
        }

        internal TextStyle Over(TextStyle parent) => new()
        {
            Size = Size ?? parent.Size ?? 12,
            Color = Color ?? parent.Color ?? "#000000",
            Weight = Weight ?? parent.Weight ?? 400,
            Italic = Italic ?? parent.Italic ?? false
        };
    }
}

namespace QuestPDF.Helpers
{
    /// <summary>Page size in points (1/72 inch).</summary>
    public class PageSize
    {
        internal PageSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        internal double Width { get; }
        internal double Height { get; }
    }

    public static class PageSizes
    {
        /// <summary>210 × 297 mm.</summary>
        public static PageSize A4 => new(595.28, 841.89);
    }
}
