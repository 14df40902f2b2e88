/*
 * Picks background image brushes for cloth items by matching a box's width-to-height ratio to the
 * nearest of a fixed set of ratios. It then loads a PNG from the item-bg resource folder whose
 * name carries that ratio's suffix. PickBrushes is the entry point: it resolves the folder once,
 * chooses a suffix, and fetches normal and selected brushes. Brushes come from a shared cache
 * keyed by usage, state and suffix. Files are tried in a fallback order that ends at an hv
 * variant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// item-bg 按目标长宽比选择贴图。
    /// </summary>
    public static class BgSizeHelper
    {
        public enum BgUsage
        {
            Select,
            Input,
            Draw
        }

        /// <summary>
        /// Ratios are width over height. For 300x100 the ratio is 3.0, which is 1.0 from 4.0 and
        /// 1.5 from 1.5, so "4-1" wins.
        /// </summary>
        private static readonly RatioDef[] Ratios = new[]
        {
            new RatioDef { Ratio = 1.0, Suffix = "hv" },
            new RatioDef { Ratio = 1.5, Suffix = "h" },
            new RatioDef { Ratio = 4.0, Suffix = "4-1" },
            new RatioDef { Ratio = 6.0, Suffix = "6-1" },
            new RatioDef { Ratio = 10.0, Suffix = "10-1" },
            new RatioDef { Ratio = 2.0 / 3.0, Suffix = "v" }
        };

        private static readonly object Sync = new object();
        /// <summary>
        /// Keys look like "Draw_normal_6-1", and each brush instance is shared by every caller that
        /// asks for the same key.
        /// </summary>
        private static readonly Dictionary<string, ImageBrush> BrushCache =
            new Dictionary<string, ImageBrush>(StringComparer.OrdinalIgnoreCase);

        private static bool _initialized;
        private static string ItemBgDir;

        public static void PickBrushes(double width, double height, BgUsage usage,
            out ImageBrush normal, out ImageBrush selected)
        {
            EnsureInitialized();
            var suffix = PickClosestSuffix(width, height);
            normal = GetBrush(usage, false, suffix);
            // Input has no selected look, so both outputs receive the same brush instance.
            selected = usage == BgUsage.Input ? normal : GetBrush(usage, true, suffix);
        }

        public static ImageBrush PickNormalBrush(double width, double height, BgUsage usage)
        {
            PickBrushes(width, height, usage, out var normal, out _);
            return normal;
        }

        private static void EnsureInitialized()
        {
            // The check is repeated inside the lock so ItemBgDir is set only once, and it must be
            // set before ResolveFilePath combines paths with it.
            if (_initialized) { return; }
            lock (Sync)
            {
                if (_initialized) { return; }
                ItemBgDir = Path.Combine(ClothChooseUi.GetResourceRoot(), "Resources", "item-bg");
                _initialized = true;
            }
        }

        private static string PickClosestSuffix(double width, double height)
        {
            // A zero or negative size cannot give a ratio, so the square suffix is used.
            if (width <= 0 || height <= 0)
            {
                return "hv";
            }

            var ratio = width / height;
            var best = Ratios[0];
            // Only a strictly smaller difference replaces the current best, so on a tie the
            // earlier entry in Ratios is kept.
            var bestDiff = double.MaxValue;
            foreach (var r in Ratios)
            {
                var diff = Math.Abs(ratio - r.Ratio);
                if (diff < bestDiff)
                {
                    bestDiff = diff;
                    best = r;
                }
            }
            return best.Suffix;
        }

        private static ImageBrush GetBrush(BgUsage usage, bool selected, string suffix)
        {
            // The enum formats as its member name, so Select, Input and Draw get distinct keys.
            var cacheKey = usage + "_" + (selected ? "slt" : "normal") + "_" + suffix;
            if (BrushCache.TryGetValue(cacheKey, out var cached))
            {
                return cached;
            }

            var path = ResolveFilePath(usage, selected, suffix);
            var brush = new ImageBrush
            {
                ImageSource = LoadBitmap(path),
                Stretch = Stretch.Fill
            };
            BrushCache[cacheKey] = brush;
            return brush;
        }

        private static string ResolveFilePath(BgUsage usage, bool selected, string suffix)
        {
            var candidates = BuildCandidates(usage, selected, suffix);
            foreach (var file in candidates)
            {
                var path = Path.Combine(ItemBgDir, file);
                if (File.Exists(path))
                {
                    return path;
                }
            }
            // When no candidate exists on disk, the last one's path is returned anyway.
            return Path.Combine(ItemBgDir, candidates[candidates.Length - 1]);
        }

        private static string[] BuildCandidates(BgUsage usage, bool selected, string suffix)
        {
            // Input tries input-specific art first and then the generic item art. The selected
            // flag plays no part for Input.
            if (usage == BgUsage.Input)
            {
                return new[]
                {
                    "clothitembginput-" + suffix + ".png",
                    "clothitembginput.png",
                    "clothitembg-" + suffix + ".png",
                    "clothitembg-hv.png"
                };
            }
            if (selected)
            {
                return new[]
                {
                    "clothitembgslt-" + suffix + ".png",
                    "clothitembgslt-hv.png"
                };
            }
            return new[]
            {
                "clothitembg-" + suffix + ".png",
                "clothitembg-hv.png"
            };
        }

        private static BitmapImage LoadBitmap(string path)
        {
            return ImageLoadHelper.LoadBitmapFromFile(path);
        }

        /// <summary>
        /// Pairs a width-to-height ratio with the file-name suffix used for that shape.
        /// </summary>
        private struct RatioDef
        {
            public double Ratio;
            public string Suffix;
        }
    }
}
