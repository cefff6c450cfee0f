// Stand-in for the Word library that CommonHelper uses (not served by NuGet): only the members
// that CommonHelper calls, doing the work through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET
{
    public class Container
    {
        internal Container(OpenXmlElement element) { Element = element; }

        internal OpenXmlElement Element { get; }

        public ReadOnlyCollection<Paragraph> Paragraphs
        {
            get { return Element.Descendants<W.Paragraph>().Select(p => new Paragraph(p)).ToList().AsReadOnly(); }
        }

        /// <summary>Replaces the text in every paragraph, also where it spans several runs.</summary>
        public void ReplaceText(string searchValue, string newValue)
        {
            foreach (Paragraph paragraph in Paragraphs)
            {
                string text = paragraph.Text;
                if (!text.Contains(searchValue))
                {
                    continue;
                }
                // All of the paragraph's text goes into its first text element and the later
                // elements are emptied, so those runs lose their own formatting. Xceed replaces
                // inside the matched runs and keeps their formatting.
                List<W.Text> texts = paragraph.Element.Descendants<W.Text>().ToList();
                texts[0].Text = text.Replace(searchValue, newValue);
                texts[0].Space = SpaceProcessingModeValues.Preserve;
                texts.Skip(1).ToList().ForEach(t => t.Text = "");
            }
        }
    }

    public class Paragraph
    {
        internal Paragraph(W.Paragraph element) { Element = element; }

        internal W.Paragraph Element { get; }

        public string Text
        {
            get { return string.Concat(Element.Descendants<W.Text>().Select(t => t.Text)); }
        }
    }

    public class Row : Container
    {
        internal Row(W.TableRow element) : base(element) { }

        public void Remove()
        {
            Element.Remove();
        }
    }

    public class Table : Container
    {
        internal Table(W.Table element) : base(element) { }

        public List<Row> Rows
        {
            get { return Element.Elements<W.TableRow>().Select(r => new Row(r)).ToList(); }
        }

        /// <summary>Inserts a copy of the row at that index.</summary>
        public Row InsertRow(Row temp, int index)
        {
            var copy = (W.TableRow)temp.Element.CloneNode(true);
            List<W.TableRow> rows = Element.Elements<W.TableRow>().ToList();
            if (index < rows.Count)
            {
                rows[index].InsertBeforeSelf(copy);
            }
            else
            {
                Element.AppendChild(copy);
            }
            return new Row(copy);
        }
    }
}

namespace Xceed.Words.NET
{
    public class DocX : Xceed.Document.NET.Container, IDisposable
    {
        private readonly MemoryStream stream;
        private readonly WordprocessingDocument document;

        private DocX(MemoryStream stream, WordprocessingDocument document) : base(document.MainDocumentPart.Document.Body)
        {
            this.stream = stream;
            this.document = document;
        }

        public static DocX Load(string filename)
        {
            var stream = new MemoryStream();
            byte[] bytes = File.ReadAllBytes(filename);
            stream.Write(bytes, 0, bytes.Length);
            return new DocX(stream, WordprocessingDocument.Open(stream, true));
        }

        public List<Xceed.Document.NET.Table> Tables
        {
            get { return Element.Elements<W.Table>().Select(t => new Xceed.Document.NET.Table(t)).ToList(); }
        }

        public void SaveAs(string filename)
        {
            document.Save();
            File.WriteAllBytes(filename, stream.ToArray());
        }

        public void Dispose()
        {
            document.Dispose();
        }
    }
}
