/*
 * Stand-in for the outside PDF viewer control that ViewerForm embeds; no registry serves the real
 * one. It has only what ViewerForm calls: PdfDocument reads a PDF with PdfPig and keeps each page's
 * text and links, and PdfViewer shows them under a 15-item toolbar and raises the viewer's events
 * as the real control would: the Print item raises DocumentPrinting, then PagePrinting for each
 * page (there is no printer, so pages not cancelled are only counted); a right-click on a page
 * raises ContextMenuShowing before its menu opens; the Properties item raises DialogShowing before
 * it shows the page count; a link raises LinkClicked before it opens the address.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Foxit.PDF.Viewer
{
  public sealed class PdfDocument
  {
    public List<string> PageTexts { get; } = new List<string>();
    public List<List<string>> PageLinks { get; } = new List<List<string>>();

    public PdfDocument(Stream stream)
    {
      stream.Position = 0;
      using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(stream))
      {
        foreach (UglyToad.PdfPig.Content.Page page in document.GetPages())
        {
          PageTexts.Add(string.Join(" ", page.GetWords().Select(word => word.Text)));
          PageLinks.Add(page.GetHyperlinks().Select(link => link.Uri).ToList());
        }
      }
    }
  }

  public sealed class LinkAction
  {
    public string URIpath { get; set; }
  }

  public sealed class LinkClickEventArgs : EventArgs
  {
    public bool Cancel { get; set; }
    public LinkAction Action { get; set; }
  }

  public delegate void LinkClickEventHandler(object sender, LinkClickEventArgs e);

  public sealed class PagePrintingEventArgs : EventArgs
  {
    public bool CancelPrintingPage { get; set; }
  }

  public sealed class DocumentPrintingEventArgs : EventArgs
  {
    public bool CancelPrinting { get; set; }
  }

  public sealed class PdfViewer : UserControl
  {
    private readonly FlowLayoutPanel pagesPanel = new FlowLayoutPanel();
    private PdfDocument document;
    private float zoom = 10f;

    public ToolStrip ToolStrip { get; } = new ToolStrip();
    /// <summary>Pages sent to the printer since the document was opened.</summary>
    public int PrintedPages { get; private set; }

    public event EventHandler<CancelEventArgs> DialogShowing;
    public event EventHandler<CancelEventArgs> ContextMenuShowing;
    public event EventHandler<PagePrintingEventArgs> PagePrinting;
    public event EventHandler<DocumentPrintingEventArgs> DocumentPrinting;
    public event LinkClickEventHandler LinkClicked;

    public PdfViewer()
    {
      ToolStrip.Items.AddRange(new ToolStripItem[]
      {
        new ToolStripButton("Open"), new ToolStripButton("Save"), new ToolStripButton("Email"), new ToolStripSeparator(),
        new ToolStripButton("Print", null, (sender, e) => Print()), new ToolStripSeparator(),
        new ToolStripButton("Zoom in", null, (sender, e) => Zoom(2f)), new ToolStripButton("Zoom out", null, (sender, e) => Zoom(-2f)), new ToolStripSeparator(),
        new ToolStripButton("First page", null, (sender, e) => ShowPage(0)), new ToolStripButton("Last page", null, (sender, e) => ShowPage(pagesPanel.Controls.Count - 1)),
        new ToolStripButton("Properties", null, (sender, e) => ShowProperties()), new ToolStripSeparator(),
        new ToolStripButton("Help"), new ToolStripButton("About")
      });
      pagesPanel.Dock = DockStyle.Fill;
      pagesPanel.AutoScroll = true;
      pagesPanel.FlowDirection = FlowDirection.TopDown;
      pagesPanel.WrapContents = false;
      Controls.Add(pagesPanel);
      Controls.Add(ToolStrip);
    }

    public void Open(PdfDocument pdfDocument)
    {
      document = pdfDocument;
      PrintedPages = 0;
      pagesPanel.Controls.Clear();
      for (int i = 0; i < document.PageTexts.Count; i++)
      {
        FlowLayoutPanel page = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, BackColor = Color.White, Margin = new Padding(10) };
        Label text = new Label { Text = document.PageTexts[i], MaximumSize = new Size(800, 0), AutoSize = true, ContextMenuStrip = new ContextMenuStrip() };
        text.ContextMenuStrip.Items.Add("Select all");
        text.ContextMenuStrip.Opening += (sender, e) => e.Cancel = Raise(ContextMenuShowing);
        page.Controls.Add(text);
        foreach (string uri in document.PageLinks[i])
        {
          LinkLabel link = new LinkLabel { Text = uri, AutoSize = true };
          link.LinkClicked += (sender, e) => OnLink(uri);
          page.Controls.Add(link);
        }
        pagesPanel.Controls.Add(page);
      }
      Zoom(0f);
    }

    private bool Raise(EventHandler<CancelEventArgs> handler)
    {
      CancelEventArgs args = new CancelEventArgs();
      handler?.Invoke(this, args);
      return args.Cancel;
    }

    private void Print()
    {
      DocumentPrintingEventArgs documentArgs = new DocumentPrintingEventArgs();
      DocumentPrinting?.Invoke(this, documentArgs);
      if (documentArgs.CancelPrinting || document == null)
        return;
      for (int i = 0; i < document.PageTexts.Count; i++)
      {
        PagePrintingEventArgs pageArgs = new PagePrintingEventArgs();
        PagePrinting?.Invoke(this, pageArgs);
        if (!pageArgs.CancelPrintingPage)
          PrintedPages++;
      }
    }

    private void ShowProperties()
    {
      if (!Raise(DialogShowing))
        MessageBox.Show(this, "Pages: " + (document == null ? 0 : document.PageTexts.Count), "Properties");
    }

    private void OnLink(string uri)
    {
      LinkClickEventArgs args = new LinkClickEventArgs { Action = new LinkAction { URIpath = uri } };
      LinkClicked?.Invoke(this, args);
      if (!args.Cancel)
        Process.Start(uri);
    }

    private void Zoom(float step)
    {
      zoom = Math.Max(6f, zoom + step);
      foreach (Control page in pagesPanel.Controls)
        foreach (Control control in page.Controls)
          control.Font = new Font(Font.FontFamily, zoom);
    }

    private void ShowPage(int index)
    {
      if (index >= 0 && index < pagesPanel.Controls.Count)
        pagesPanel.ScrollControlIntoView(pagesPanel.Controls[index]);
    }
  }
}
