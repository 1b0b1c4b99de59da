// Stand-in for QuestPDF (not served by any registry here): the layout elements behind the fluent
// methods. Each element measures itself for a given width and draws itself into the area that its
// parent gives it, through PdfSharpCore.
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements;

/// <summary>What measuring and drawing need: the graphics and the page's default text style.</summary>
internal sealed class Context(XGraphics graphics, TextStyle defaultStyle)
{
    internal XGraphics Graphics { get; set; } = graphics;
    internal TextStyle DefaultStyle { get; } = defaultStyle;

    /// <summary>While the content is drawn, the part of the page that the sheet shows; null elsewhere.</summary>
    internal XRect? Visible { get; set; }

    /// <summary>False for a column item or table row that lies wholly outside the visible part.</summary>
    internal bool Shows(double y, double height) =>
        Visible is not { } v || (y + height > v.Top + 0.01 && y < v.Bottom - 0.01);

    /// <summary>A family that holds Turkish letters and the lira sign on each system.</summary>
    private static readonly string FontFamily = OperatingSystem.IsWindows() ? "Arial" : "DejaVu Sans";

    internal static XFont Font(TextStyle style)
    {
        var kind = (style.Weight >= 600, style.Italic == true) switch
        {
            (true, true) => XFontStyle.BoldItalic,
            (true, false) => XFontStyle.Bold,
            (false, true) => XFontStyle.Italic,
            _ => XFontStyle.Regular
        };
        // Unicode encoding embeds the glyphs that the text uses, so ş, ğ, ı, İ and ₺ print.
        return new XFont(FontFamily, style.Size ?? 12, kind, new XPdfFontOptions(PdfFontEncoding.Unicode));
    }

    /// <summary>#RRGGBB, or #AARRGGBB with the alpha first.</summary>
    internal static XColor Color(string hex)
    {
        var digits = hex.TrimStart('#');
        var value = Convert.ToUInt32(digits, 16);
        if (digits.Length == 6)
            value |= 0xFF000000;
        return XColor.FromArgb((int)(value >> 24), (int)(value >> 16 & 0xFF), (int)(value >> 8 & 0xFF), (int)(value & 0xFF));
    }
}

internal abstract class Element
{
    /// <summary>The size the element takes when it may be at most this wide.</summary>
    internal abstract XSize Measure(Context ctx, double width);

    internal abstract void Draw(Context ctx, XRect area);

    /// <summary>Adds the offsets, from the top of the page content, where a page may end.</summary>
    internal virtual void Breaks(Context ctx, double width, double top, List<double> breaks)
    {
    }
}

/// <summary>An empty slot measures as nothing and draws nothing.</summary>
internal sealed class Container : Element, IContainer
{
    internal Element? Child { get; set; }
    internal Element? Owner { get; init; }

    internal override XSize Measure(Context ctx, double width) => Child?.Measure(ctx, width) ?? new XSize(0, 0);
    internal override void Draw(Context ctx, XRect area) => Child?.Draw(ctx, area);
    internal override void Breaks(Context ctx, double width, double top, List<double> breaks) =>
        Child?.Breaks(ctx, width, top, breaks);
}

/// <summary>An element around a single child slot.</summary>
internal abstract class Wrapper : Element
{
    internal Container Inner { get; }

    protected Wrapper() => Inner = new Container { Owner = this };

    internal override XSize Measure(Context ctx, double width) => Inner.Measure(ctx, width);
    internal override void Draw(Context ctx, XRect area) => Inner.Draw(ctx, area);
}

internal sealed class Padding(double left, double top, double right, double bottom) : Wrapper
{
    internal override XSize Measure(Context ctx, double width)
    {
        var size = Inner.Measure(ctx, Math.Max(0, width - left - right));
        return new XSize(size.Width + left + right, size.Height + top + bottom);
    }

    internal override void Draw(Context ctx, XRect area) =>
        Inner.Draw(ctx, new XRect(area.X + left, area.Y + top,
            Math.Max(0, area.Width - left - right), Math.Max(0, area.Height - top - bottom)));

    internal override void Breaks(Context ctx, double width, double top0, List<double> breaks) =>
        Inner.Breaks(ctx, width - left - right, top0 + top, breaks);
}

internal sealed class Background(string color) : Wrapper
{
    internal override void Draw(Context ctx, XRect area)
    {
        ctx.Graphics.DrawRectangle(new XSolidBrush(Context.Color(color)), area);
        Inner.Draw(ctx, area);
    }

    internal override void Breaks(Context ctx, double width, double top, List<double> breaks) =>
        Inner.Breaks(ctx, width, top, breaks);
}

/// <summary>Lines drawn inside the top and bottom edges of the area, over the child.</summary>
internal sealed class Border(double top, double bottom) : Wrapper
{
    internal string Color { get; set; } = "#000000";

    internal override void Draw(Context ctx, XRect area)
    {
        Inner.Draw(ctx, area);
        if (top > 0)
            ctx.Graphics.DrawLine(new XPen(Context.Color(Color), top), area.Left, area.Top + top / 2, area.Right, area.Top + top / 2);
        if (bottom > 0)
            ctx.Graphics.DrawLine(new XPen(Context.Color(Color), bottom), area.Left, area.Bottom - bottom / 2, area.Right, area.Bottom - bottom / 2);
    }
}

/// <summary>
/// Places the child at its own size along the axes that have an alignment (0 start, 0.5 centre,
/// 1 end) and stretches it along the others.
/// </summary>
internal sealed class Alignment(double? horizontal, double? vertical) : Wrapper
{
    internal override void Draw(Context ctx, XRect area)
    {
        var size = Inner.Measure(ctx, area.Width);
        var x = horizontal is { } h ? area.X + (area.Width - size.Width) * h : area.X;
        var y = vertical is { } v ? area.Y + (area.Height - size.Height) * v : area.Y;
        Inner.Draw(ctx, new XRect(x, y,
            horizontal is null ? area.Width : size.Width,
            vertical is null ? area.Height : size.Height));
    }
}

/// <summary>Turns the child about the centre of its area; positive angles turn clockwise.</summary>
internal sealed class Rotation(double angle) : Wrapper
{
    internal override void Draw(Context ctx, XRect area)
    {
        var state = ctx.Graphics.Save();
        ctx.Graphics.RotateAtTransform(angle, new XPoint(area.X + area.Width / 2, area.Y + area.Height / 2));
        Inner.Draw(ctx, area);
        ctx.Graphics.Restore(state);
    }
}

internal sealed class FixedHeight(double height) : Wrapper
{
    internal override XSize Measure(Context ctx, double width) => new(Inner.Measure(ctx, width).Width, height);
    internal override void Draw(Context ctx, XRect area) => Inner.Draw(ctx, new XRect(area.X, area.Y, area.Width, height));
}

/// <summary>Items one under another, with the spacing between them; a page may end before any item.</summary>
internal sealed class Column : Element
{
    internal List<Container> Items { get; } = new();
    internal double Spacing { get; set; }

    internal override XSize Measure(Context ctx, double width) =>
        new(width, Items.Sum(i => i.Measure(ctx, width).Height) + Spacing * Math.Max(0, Items.Count - 1));

    internal override void Draw(Context ctx, XRect area)
    {
        var y = area.Y;
        foreach (var item in Items)
        {
            var height = item.Measure(ctx, area.Width).Height;
            if (ctx.Shows(y, height))
                item.Draw(ctx, new XRect(area.X, y, area.Width, height));
            y += height + Spacing;
        }
    }

    internal override void Breaks(Context ctx, double width, double top, List<double> breaks)
    {
        var y = top;
        foreach (var item in Items)
        {
            if (item != Items[0])
                breaks.Add(y);
            item.Breaks(ctx, width, y, breaks);
            y += item.Measure(ctx, width).Height + Spacing;
        }
    }
}

/// <summary>Items side by side: fixed widths first, the rest shared by the relative weights.</summary>
internal sealed class Row : Element
{
    internal List<(Container Item, double? Constant, double Relative)> Items { get; } = new();

    private IEnumerable<(Container Item, double X, double Width)> Place(double width)
    {
        var free = Math.Max(0, width - Items.Sum(i => i.Constant ?? 0));
        var weights = Items.Where(i => i.Constant is null).Sum(i => i.Relative);
        var x = 0d;
        foreach (var (item, constant, relative) in Items)
        {
            var w = constant ?? (weights > 0 ? free * relative / weights : 0);
            yield return (item, x, w);
            x += w;
        }
    }

    internal override XSize Measure(Context ctx, double width) =>
        new(width, Place(width).Select(p => p.Item.Measure(ctx, p.Width).Height).DefaultIfEmpty(0).Max());

    internal override void Draw(Context ctx, XRect area)
    {
        foreach (var (item, x, w) in Place(area.Width))
            item.Draw(ctx, new XRect(area.X + x, area.Y, w, area.Height));
    }
}

/// <summary>
/// Cells fill the columns left to right, row by row; a row is as tall as its tallest cell, and a
/// page may end before any row.
/// </summary>
internal sealed class Table : Element
{
    internal List<double> Columns { get; } = new();
    internal List<Container> Cells { get; } = new();

    private List<(Container Cell, double X, double Width)[]> Rows(double width)
    {
        var total = Columns.Sum();
        var rows = new List<(Container, double, double)[]>();
        for (var i = 0; Columns.Count > 0 && i < Cells.Count; i += Columns.Count)
        {
            var x = 0d;
            rows.Add(Cells.Skip(i).Take(Columns.Count).Select((cell, c) =>
            {
                var w = width * Columns[c] / total;
                x += w;
                return (cell, x - w, w);
            }).ToArray());
        }
        return rows;
    }

    private static double Height(Context ctx, (Container Cell, double X, double Width)[] row) =>
        row.Max(c => c.Cell.Measure(ctx, c.Width).Height);

    internal override XSize Measure(Context ctx, double width) =>
        new(width, Rows(width).Sum(r => Height(ctx, r)));

    internal override void Draw(Context ctx, XRect area)
    {
        var y = area.Y;
        foreach (var row in Rows(area.Width))
        {
            var height = Height(ctx, row);
            if (ctx.Shows(y, height))
                foreach (var (cell, x, w) in row)
                    cell.Draw(ctx, new XRect(area.X + x, y, w, height));
            y += height;
        }
    }

    internal override void Breaks(Context ctx, double width, double top, List<double> breaks)
    {
        var y = top;
        foreach (var row in Rows(width))
        {
            if (y > top)
                breaks.Add(y);
            y += Height(ctx, row);
        }
    }
}

/// <summary>Text wrapped at spaces within the width; a word wider than the line keeps its own line.</summary>
internal sealed class Text(string content) : Element
{
    internal TextStyle Style { get; set; } = new();

    private (List<string> Lines, XFont Font, TextStyle Style) Lines(Context ctx, double width)
    {
        var style = Style.Over(ctx.DefaultStyle);
        var font = Context.Font(style);
        var lines = new List<string>();
        var line = string.Empty;
        foreach (var word in content.Split(' '))
        {
            var candidate = line.Length == 0 ? word : line + " " + word;
            if (line.Length > 0 && ctx.Graphics.MeasureString(candidate, font).Width > width)
            {
                lines.Add(line);
                candidate = word;
            }
            line = candidate;
        }
        lines.Add(line);
        return (lines, font, style);
    }

    internal override XSize Measure(Context ctx, double width)
    {
        var (lines, font, _) = Lines(ctx, width);
        var widest = lines.Max(l => ctx.Graphics.MeasureString(l, font).Width);
        return new XSize(Math.Min(widest, width), lines.Count * font.GetHeight());
    }

    internal override void Draw(Context ctx, XRect area)
    {
        var (lines, font, style) = Lines(ctx, area.Width);
        var brush = new XSolidBrush(Context.Color(style.Color!));
        var y = area.Y;
        foreach (var line in lines)
        {
            ctx.Graphics.DrawString(line, font, brush, new XRect(area.X, y, area.Width, font.GetHeight()), XStringFormats.TopLeft);
            y += font.GetHeight();
        }
    }
}

/// <summary>Scaled to the width, or with FitArea into the whole area; the proportions are kept.</summary>
internal sealed class Image(byte[] data) : Element
{
    private XImage? _image;
    internal bool FitArea { get; set; }

    private XImage Picture => _image ??= XImage.FromStream(() => new MemoryStream(data));

    internal override XSize Measure(Context ctx, double width) =>
        new(width, width * Picture.PixelHeight / Picture.PixelWidth);

    internal override void Draw(Context ctx, XRect area)
    {
        var scale = area.Width / Picture.PixelWidth;
        if (FitArea)
            scale = Math.Min(scale, area.Height / Picture.PixelHeight);
        ctx.Graphics.DrawImage(Picture, area.X, area.Y, Picture.PixelWidth * scale, Picture.PixelHeight * scale);
    }
}
