// Stand-in for OxyPlot.WindowsForms' PngExporter, written for this project: that package is not
// served for this build. It keeps the members the report code calls and hands the rendering on to
// OxyPlot.SkiaSharp's exporter, which draws the same PNG without GDI+.
using System.IO;

namespace OxyPlot.WindowsForms
{
    public class PngExporter
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public OxyColor Background { get; set; }

        public void Export(IPlotModel model, Stream stream)
        {
            var exporter = new OxyPlot.SkiaSharp.PngExporter { Width = Width, Height = Height };
            if (!Background.IsUndefined())
            {
                ((PlotModel)model).Background = Background;
            }
            exporter.Export(model, stream);
        }
    }
}
