// Stand-in for QuestPDF (not served by any registry here): the document, page and descriptor types
// and the fluent container methods that the program calls. GeneratePdf lays the pages out and writes
// them with PdfSharpCore.
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using QuestPDF.Elements;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public class Document : IDocumentContainer
{
    private readonly List<PageDescriptor> _pages = new();

    public static Document Create(Action<IDocumentContainer> handler)
    {
        var document = new Document();
        handler(document);
        return document;
    }

    void IDocumentContainer.Page(Action<PageDescriptor> handler)
    {
        var page = new PageDescriptor();
        handler(page);
        _pages.Add(page);
    }

    public void GeneratePdf(string filePath)
    {
        if (Settings.License is null)
            throw new InvalidOperationException("QuestPDF.Settings.License must be set before a document is generated.");

        using var pdf = new PdfDocument();
        foreach (var page in _pages)
            page.Render(pdf);
        pdf.Save(filePath);
    }
}

/// <summary>
/// The header sits at the top and the footer at the foot of every sheet; the content fills the
/// space between and goes on to further sheets, ending each one where its column items or table
/// rows allow. The foreground is drawn last, over everything.
/// </summary>
public class PageDescriptor
{
    private PageSize _size = PageSizes.A4;
    private double _margin;
    private TextStyle _defaultStyle = new();
    private readonly Container _header = new();
    private readonly Container _content = new();
    private readonly Container _footer = new();
    private readonly Container _foreground = new();

    public void Size(PageSize pageSize) => _size = pageSize;
    public void Margin(float value) => _margin = value;
    public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => _defaultStyle = handler(new TextStyle());
    public IContainer Header() => _header;
    public IContainer Content() => _content;
    public IContainer Footer() => _footer;
    public IContainer Foreground() => _foreground;

    internal void Render(PdfDocument pdf)
    {
        var area = new XRect(_margin, _margin, _size.Width - 2 * _margin, _size.Height - 2 * _margin);
        var ctx = new Context(XGraphics.CreateMeasureContext(new XSize(_size.Width, _size.Height),
            XGraphicsUnit.Point, XPageDirection.Downwards), _defaultStyle);

        var headerHeight = _header.Measure(ctx, area.Width).Height;
        var footerHeight = _footer.Measure(ctx, area.Width).Height;
        var contentHeight = _content.Measure(ctx, area.Width).Height;
        var breaks = new List<double>();
        _content.Breaks(ctx, area.Width, 0, breaks);
        var room = Math.Max(1, area.Height - headerHeight - footerHeight);

        var start = 0d;
        do
        {
            // Where no column item or table row ends within the room, the sheet is cut at start +
            // room, slicing through whatever element lies there. QuestPDF instead reports a layout
            // exception for an element that can never fit on a page.
            var end = contentHeight - start <= room
                ? contentHeight
                : breaks.Where(b => b > start && b - start <= room).DefaultIfEmpty(start + room).Max();

            var sheet = pdf.AddPage();
            sheet.Width = XUnit.FromPoint(_size.Width);
            sheet.Height = XUnit.FromPoint(_size.Height);
            using var graphics = XGraphics.FromPdfPage(sheet);
            ctx.Graphics = graphics;

            _header.Draw(ctx, new XRect(area.X, area.Y, area.Width, headerHeight));
            // The content is drawn shifted up by what earlier sheets showed, clipped to this sheet's
            // share of it; column items and table rows wholly outside that share are left out.
            var state = graphics.Save();
            var shown = new XRect(area.X, area.Y + headerHeight, area.Width, end - start);
            graphics.IntersectClip(shown);
            ctx.Visible = shown;
            _content.Draw(ctx, new XRect(area.X, area.Y + headerHeight - start, area.Width, contentHeight));
            ctx.Visible = null;
            graphics.Restore(state);
            _footer.Draw(ctx, new XRect(area.X, area.Bottom - footerHeight, area.Width, footerHeight));
            _foreground.Draw(ctx, area);

            start = end;
        } while (start < contentHeight);
    }
}

public class ColumnDescriptor
{
    internal Column Column { get; } = new();

    public void Spacing(float value) => Column.Spacing = value;

    public IContainer Item()
    {
        var item = new Container();
        Column.Items.Add(item);
        return item;
    }
}

public class RowDescriptor
{
    internal Row Row { get; } = new();

    public IContainer ConstantItem(float size) => Add(size, 0);
    public IContainer RelativeItem(float size = 1) => Add(null, size);

    private IContainer Add(double? constant, double relative)
    {
        var item = new Container();
        Row.Items.Add((item, constant, relative));
        return item;
    }
}

public class TableDescriptor
{
    internal Table Table { get; } = new();

    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler) =>
        handler(new TableColumnsDefinitionDescriptor(Table));

    public IContainer Cell()
    {
        var cell = new Container();
        Table.Cells.Add(cell);
        return cell;
    }
}

public class TableColumnsDefinitionDescriptor
{
    private readonly Table _table;

    internal TableColumnsDefinitionDescriptor(Table table) => _table = table;

    public void RelativeColumn(float size = 1) => _table.Columns.Add(size);
}

public class TextSpanDescriptor
{
    private readonly Text _text;

    internal TextSpanDescriptor(Text text) => _text = text;

    public TextSpanDescriptor FontSize(float value) => Change(s => s.Size = value);
    public TextSpanDescriptor FontColor(string color) => Change(s => s.Color = color);
    public TextSpanDescriptor Bold() => Change(s => s.Weight = 700);
    public TextSpanDescriptor SemiBold() => Change(s => s.Weight = 600);
    public TextSpanDescriptor Italic() => Change(s => s.Italic = true);

    private TextSpanDescriptor Change(Action<TextStyle> change)
    {
        _text.Style = _text.Style.Copy(change);
        return this;
    }
}

public class ImageDescriptor
{
    private readonly Image _image;

    internal ImageDescriptor(Image image) => _image = image;

    public ImageDescriptor FitArea()
    {
        _image.FitArea = true;
        return this;
    }
}

public static class ContainerExtensions
{
    /// <summary>
    /// This stub silently replaces a child already in the container. QuestPDF throws when a second
    /// element is placed in a single-child container.
    /// </summary>
    private static T Put<T>(IContainer container, T element) where T : Element
    {
        ((Container)container).Child = element;
        return element;
    }

    private static IContainer Wrap(IContainer container, Wrapper element) => Put(container, element).Inner;

    public static IContainer Padding(this IContainer c, float value) => Wrap(c, new Elements.Padding(value, value, value, value));
    public static IContainer PaddingLeft(this IContainer c, float value) => Wrap(c, new Elements.Padding(value, 0, 0, 0));
    public static IContainer PaddingTop(this IContainer c, float value) => Wrap(c, new Elements.Padding(0, value, 0, 0));
    public static IContainer PaddingBottom(this IContainer c, float value) => Wrap(c, new Elements.Padding(0, 0, 0, value));
    public static IContainer PaddingVertical(this IContainer c, float value) => Wrap(c, new Elements.Padding(0, value, 0, value));

    public static IContainer Background(this IContainer c, string color) => Wrap(c, new Elements.Background(color));
    public static IContainer BorderTop(this IContainer c, float value) => Wrap(c, new Border(value, 0));
    public static IContainer BorderBottom(this IContainer c, float value) => Wrap(c, new Border(0, value));

    /// <summary>Colours the border that the container was opened from.</summary>
    public static IContainer BorderColor(this IContainer c, string color)
    {
        if (((Container)c).Owner is Border border)
            border.Color = color;
        return c;
    }

    public static IContainer AlignLeft(this IContainer c) => Wrap(c, new Alignment(0, null));
    public static IContainer AlignCenter(this IContainer c) => Wrap(c, new Alignment(0.5, null));
    public static IContainer AlignRight(this IContainer c) => Wrap(c, new Alignment(1, null));
    public static IContainer AlignMiddle(this IContainer c) => Wrap(c, new Alignment(null, 0.5));
    public static IContainer Rotate(this IContainer c, float angle) => Wrap(c, new Rotation(angle));
    public static IContainer Height(this IContainer c, float value) => Wrap(c, new FixedHeight(value));

    public static void Element(this IContainer c, Action<IContainer> handler) => handler(c);

    public static void Column(this IContainer c, Action<ColumnDescriptor> handler)
    {
        var descriptor = new ColumnDescriptor();
        handler(descriptor);
        Put(c, descriptor.Column);
    }

    public static void Row(this IContainer c, Action<RowDescriptor> handler)
    {
        var descriptor = new RowDescriptor();
        handler(descriptor);
        Put(c, descriptor.Row);
    }

    public static void Table(this IContainer c, Action<TableDescriptor> handler)
    {
        var descriptor = new TableDescriptor();
        handler(descriptor);
        Put(c, descriptor.Table);
    }

    public static ImageDescriptor Image(this IContainer c, byte[] imageData) =>
        new(Put(c, new Elements.Image(imageData)));

    public static TextSpanDescriptor Text(this IContainer c, string text) =>
        new(Put(c, new Elements.Text(text)));
}
