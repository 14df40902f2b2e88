/*
 * Shows a GIF file from a local path inside a BaseEle-derived panel. The constructor builds an
 * Image element and then assigns the layout item's file path to Source, whose setter runs LoadGif.
 * An empty path clears the element; any other path is stored, checked on disk and turned into a
 * file URI for a new BitmapImage. Play and Stop call into that BitmapImage and keep _isPlaying in
 * step, so repeated calls are ignored. Load exceptions and image failures both end in OnLoadError.
 */
using PhotoApp.Interface;
using System;
using System.IO;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml.Input;
using Windows.UI;
using Windows.Foundation;
using Windows.UI.Core;

namespace PhotoApp.UC_Uwp
{
    /// <summary>
    /// GIF播放用户控件
    /// 通过 Source 属性设置文件路径
    /// </summary>
    public class UC_GifImage : BaseEle
    {
        private Image _imageControl;
        private BitmapImage _bitmapImage;
        private string _gifPath;
        /// <summary>
        /// Starts true and is set true again on each successful load, so Play right after a load
        /// does nothing until Stop has run.
        /// </summary>
        private bool _isPlaying = true;

        /// <summary>
        /// GIF文件路径（绝对路径或相对路径）
        /// </summary>
        public string Source
        {
            get => _gifPath;
            // Reading Source back returns the path stored by LoadGif, which is null after an empty
            // value.
            set => LoadGif(value);
        }

        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool IsPlaying
        {
            get => _isPlaying;
            private set => _isPlaying = value;
        }

        /// <summary>
        /// 是否显示文件信息
        /// </summary>
        public bool ShowFileInfo
        {
            get;
            set;
        } = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UC_GifImage(uiitem_base item) : base(item)
        {
            // 初始化UI
            InitializeControl();
            // Must come after InitializeControl, because LoadGif and Clear write to _imageControl.
            Source = item.file_path;
        }
        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitializeControl()
        {
            // Relies on GetHashCode of the item's stretch value giving the number of the matching
            // Windows Stretch member.
            _imageControl = new Image()
            {
                Stretch =(Windows.UI.Xaml.Media.Stretch)_item.stretch.GetHashCode() //default stretch
            };
            this.Children.Add(_imageControl);

            // 事件绑定
            _imageControl.ImageOpened += OnImageOpened;
            _imageControl.ImageFailed += OnImageFailed;
            _imageControl.Tapped += OnImageTapped;
        }

        #region 公共方法

        /// <summary>
        /// 开始播放
        /// </summary>
        public void Play()
        {
            if (_bitmapImage != null && !_isPlaying)
            {
                _bitmapImage.Play();
                _isPlaying = true;
            }
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void Stop()
        {
            if (_bitmapImage != null && _isPlaying)
            {
                _bitmapImage.Stop();
                _isPlaying = false;
            }
        }

        /// <summary>
        /// 重新加载当前GIF
        /// </summary>
        public void Reload()
        {
            if (!string.IsNullOrEmpty(_gifPath))
            {
                LoadGif(_gifPath);
            }
        }

        /// <summary>
        /// 设置解码大小（目前仅重新加载）
        /// </summary>
        public void SetDecodeSize(int width, int height)
        {
            // The width and height arguments are not read; the call only reloads the current path.
            Reload();
        }
        #endregion

        #region 私有方法

        private void LoadGif(string gifPath)
        {
            if (string.IsNullOrEmpty(gifPath))
            {
                Clear();
                return;
            }

            // Stored before the existence check, so a missing file's path is still kept and Reload
            // will try it again.
            _gifPath = gifPath;

            try
            {
                // 检查文件是否存在
                if (!File.Exists(gifPath))
                {
                    throw new FileNotFoundException("GIF文件不存在: " + gifPath);
                }
                
                // 创建新的BitmapImage
                _bitmapImage = new BitmapImage();
                _bitmapImage.UriSource = new Uri(@"file:///" + System.IO.Path.GetFullPath(gifPath).Replace('\\', '/'));
                _imageControl.Source = _bitmapImage;
                _isPlaying = true;
            }
            catch (Exception ex)
            {
                OnLoadError(ex);
            }
        }

        /// <summary>
        /// After Clear, Play and Stop do nothing because _bitmapImage is null.
        /// </summary>
        private void Clear()
        {
            _imageControl.Source = null;
            _bitmapImage = null;
            _gifPath = null;
            _isPlaying = false;
        }
        #endregion

        #region 事件处理

        private void OnImageOpened(object sender, RoutedEventArgs e)
        {
            if (_bitmapImage == null) return;
        }
        private void OnImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Wraps the platform's error message so decode failures take the same route as
            // exceptions thrown in LoadGif.
            OnLoadError(new Exception(e.ErrorMessage));
        }

        private void OnLoadError(Exception ex)
        {
        }

        private void OnImageTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
        }

        private void OnPointerEntered(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
        }

        private void OnPointerExited(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
        }

        #endregion
    }
}
