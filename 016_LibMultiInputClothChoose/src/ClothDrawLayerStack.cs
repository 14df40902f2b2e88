using System.Collections.Generic;
using System.IO;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 绘图已提交图层（每笔一张整幅 PNG），带撤销/重做。图层按提交顺序叠在宿主 Grid 中，最新的在最上面；
    /// 撤销把最上层移入重做栈，新提交的图层会清空重做栈。
    /// </summary>
    internal sealed class ClothDrawLayerStack
    {
        private sealed class Layer
        {
            public Image Image;
            public string FilePath;
        }

        private readonly Grid host;
        private readonly List<Layer> layers = new List<Layer>();
        private readonly Stack<Layer> redoLayers = new Stack<Layer>();
        private double width;
        private double height;

        public ClothDrawLayerStack(Grid host)
        {
            this.host = host;
        }

        public int LayerCount => layers.Count;

        public bool CanUndo => layers.Count > 0;

        public bool CanRedo => redoLayers.Count > 0;

        public void AddLayer(BitmapImage bitmap, string filePath)
        {
            if (bitmap == null) return;
            var image = new Image
            {
                Source = bitmap,
                Stretch = Stretch.Fill,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                IsHitTestVisible = false
            };
            ApplySize(image);
            host.Children.Add(image);
            layers.Add(new Layer { Image = image, FilePath = filePath });
            // A new stroke ends the redo history.
            redoLayers.Clear();
        }

        public void Undo()
        {
            if (layers.Count == 0) return;
            var top = layers[layers.Count - 1];
            layers.RemoveAt(layers.Count - 1);
            host.Children.Remove(top.Image);
            redoLayers.Push(top);
        }

        public void Redo()
        {
            if (redoLayers.Count == 0) return;
            var layer = redoLayers.Pop();
            ApplySize(layer.Image);
            host.Children.Add(layer.Image);
            layers.Add(layer);
        }

        /// <summary>
        /// Removes every layer and the redo history; with deleteFiles the layer PNGs in the cache
        /// are deleted too.
        /// </summary>
        public void Clear(bool deleteFiles)
        {
            foreach (var layer in layers)
                host.Children.Remove(layer.Image);
            if (deleteFiles)
            {
                foreach (var layer in layers.Concat(redoLayers))
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(layer.FilePath) && File.Exists(layer.FilePath))
                            File.Delete(layer.FilePath);
                    }
                    catch (IOException)
                    {
                        // A file still open elsewhere stays in the cache.
                    }
                }
            }
            layers.Clear();
            redoLayers.Clear();
        }

        public void Resize(double w, double h)
        {
            if (w <= 0 || h <= 0) return;
            width = w;
            height = h;
            foreach (var layer in layers.Concat(redoLayers))
                ApplySize(layer.Image);
        }

        /// <summary>Files of the visible layers, bottom first, as the export draws them.</summary>
        public IReadOnlyList<string> GetLayerFilePaths()
        {
            return layers.Select(l => l.FilePath).ToList();
        }

        private void ApplySize(Image image)
        {
            if (width <= 0 || height <= 0) return;
            image.Width = width;
            image.Height = height;
        }
    }
}
