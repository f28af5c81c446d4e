/*
 * Shows a folder of images as a book whose right-hand page can be dragged to turn it, with shadows
 * that follow the fold. Setting BookPath builds an ImageCollection that scans the folder, then
 * LoadPages puts up to four images into the page elements around currentPage. The Loaded handlers
 * of those elements read the page size into pageWidth and pageHeight, and use it to set
 * transforms, clips and shadow sizes. Mouse handlers change the shared angle field, and
 * UpdatePageOddTurning turns that angle into transform offsets; on release, AnimFinishPageTurn
 * either completes the turn or drops the page back.
 */
namespace PhotoBook
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for book.xaml
    /// </summary>
    public partial class BookViewer : UserControl
    {
        /// <summary>
        /// Rebuilt on every InitPages, so each BookPath replaces the whole image list.
        /// </summary>
        private ImageCollection collection;
        /// <summary>
        /// Index of the image on the right-hand (odd top) page; it moves in steps of 2, and
        /// LoadPages reads up to currentPage + 2.
        /// </summary>
        private int currentPage = 0;

        // angle of the page turn
        private double angle = 45;

        // page sizes
        private double pageWidth = 0,
            pageHeight = 0;

        // composed animation values
        private double referenceX = 0;
        /// <summary>
        /// Last pointer position relative to pageOddTop, refreshed after each move so GetMouseDelta
        /// returns only the change since the previous event.
        /// </summary>
        private double mouseX = 0;
        private double mouseY = 0;

        public BookViewer()
        {
            this.InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Gets or Sets the BookPath property.  This dependency property
        /// indicates where the book is that should be read.
        /// </summary>
        public string BookPath
        {
            get { return (string)GetValue(BookPathProperty); }
            set 
            { 
              SetValue(BookPathProperty, value);
              // The property-changed callback also calls InitPages, so a change made through the
              // dependency property reloads the pages even when this CLR setter is bypassed, as
              // bindings do.
              InitPages();
            }
        }

        /// <summary>
        /// Registered with HandleBookPathChanged, so any change of the value, including one from a
        /// binding or style, reaches InitPages.
        /// </summary>
        public static readonly DependencyProperty BookPathProperty =
            DependencyProperty.Register("BookPath", typeof(string), typeof(BookViewer), new PropertyMetadata(new PropertyChangedCallback(HandleBookPathChanged)));

        /// <summary>
        /// The Location setter rescans the folder, so the collection is filled before LoadPages
        /// reads it; the middle shadow is hidden until a spread past the first page is shown.
        /// </summary>
        public void InitPages()
        {
          collection = new ImageCollection();

          collection.Location = BookPath;
          HideShadowMiddle();

          LoadPages();
        }

        private static void HandleBookPathChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((BookViewer)source).InitPages();
        }

        // loads everything for the current two page book sheet with page or left and right perspective
        public void LoadPages()
        {
            // Three images are the fewest needed for the first spread, since it reads indices 0 to
            // 2; an empty or missing folder therefore shows nothing.
            if (collection.Images.Count < 3)
                return;

            // On the first spread there is no left-hand page, so the even top page is made
            // invisible and its shadows are hidden.
            if (currentPage == 0)
            {
                HideShadowEven();
                HideShadowMiddle();
                pageEvenTop.Opacity = 0;

                LoadOddTopPage(collection.Images[  currentPage ] );
                LoadEvenBottomPage(collection.Images[ currentPage + 1 ]);
                LoadOddBottomPage(collection.Images[currentPage + 2]);
            }
            else
            {
                ShowShadowMiddle();
                pageEvenTop.Opacity = 1;

                // With currentPage = 2 this shows image 1 on the left, image 2 on the right, and
                // images 3 and 4 underneath for the turn.
                LoadOddTopPage(collection.Images[ currentPage ]);
                LoadEvenTopPage(collection.Images[currentPage - 1]);
                LoadEvenBottomPage(collection.Images[ currentPage + 1]);
                LoadOddBottomPage(collection.Images[ currentPage + 2]);

                // Called directly because an element that is already loaded does not raise Loaded
                // again, so its size and clip would otherwise not be refreshed.
                InitPageEvenTop(pageEvenTop);
            }
        }


        // now starts the process of filling the pages with images
        public void LoadEvenBottomPage(string page)
        {
            // Builds a file URI from the full path stored by ImageCollection.Reload.
            Uri uriSource = new Uri(System.IO.Path.Combine(@"file://", page));
            BitmapImage pageBmp = new BitmapImage();
            pageBmp.BeginInit();
            // OnLoad reads the whole image into memory at EndInit, so the file is not held open
            // after loading.
            pageBmp.CacheOption = BitmapCacheOption.OnLoad;
            pageBmp.UriSource = uriSource;
            pageBmp.EndInit();

            pageEvenBottom.Source = pageBmp;
            // Removing before adding keeps exactly one subscription, however many times the page
            // is reloaded.
            pageEvenBottom.Loaded -= new RoutedEventHandler(PageEvenBottom_Loaded);
            pageEvenBottom.Loaded += new RoutedEventHandler(PageEvenBottom_Loaded);
        }

        public void LoadEvenTopPage(string page)
        {
            Uri uriSource = new Uri(System.IO.Path.Combine(@"file://", page));
            BitmapImage pageBmp = new BitmapImage();
            pageBmp.BeginInit();
            pageBmp.CacheOption = BitmapCacheOption.OnLoad;
            pageBmp.UriSource = uriSource;
            pageBmp.EndInit();

            pageEvenTop.Source = pageBmp;
            pageEvenTop.Loaded -= new RoutedEventHandler(PageEvenTop_Loaded);
            pageEvenTop.Loaded += new RoutedEventHandler(PageEvenTop_Loaded);
        }

        public void LoadOddBottomPage(string page)
        {
            Uri uriSource = new Uri(System.IO.Path.Combine(@"file://", page));
            BitmapImage pageBmp = new BitmapImage();
            pageBmp.BeginInit();
            pageBmp.CacheOption = BitmapCacheOption.OnLoad;
            pageBmp.UriSource = uriSource;
            pageBmp.EndInit();

            pageOddBottom.Source = pageBmp;
            pageOddBottom.Loaded -= new RoutedEventHandler(PageOddBottom_Loaded);
            pageOddBottom.Loaded += new RoutedEventHandler(PageOddBottom_Loaded);
        }

        public void LoadOddTopPage(string page)
        {
            Uri uriSource = new Uri(System.IO.Path.Combine(@"file://", page));
            BitmapImage pageBmp = new BitmapImage();
            pageBmp.BeginInit();
            pageBmp.CacheOption = BitmapCacheOption.OnLoad;
            pageBmp.UriSource = uriSource;
            pageBmp.EndInit();
            

            pageOddTop.Source = pageBmp;
            pageOddTop.Loaded -= new RoutedEventHandler(PageOddTop_Loaded);
            pageOddTop.Loaded +=   new RoutedEventHandler(PageOddTop_Loaded);
        }

        //sets up sizes, rotations and clipping for all pages/photos
        private void PageEvenBottom_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).Width = pageWidth;
            (sender as FrameworkElement).Height = pageHeight;

            pageEvenBottomRotate.CenterX = 0;
            pageEvenBottomRotate.CenterY = pageHeight;
            pageEvenBottomRotate.Angle = angle * 2;
            pageEvenBottomTranslate.X = pageWidth * 2;

            clipEvenBottomRotate.CenterX = pageWidth;
            clipEvenBottomRotate.CenterY = pageHeight;
            clipEvenBottomRotate.Angle = 45;
            clipEvenBottomTranslate.X = pageWidth;

            // The even shadow is twice the page height so that, rotated across the fold, it still
            // covers the full page.
            shadowEven.Height = pageHeight * 2;
            shadowEven.Width = pageWidth;

            shadowEvenTranslate.X = pageWidth;
            shadowEvenTranslateX.Y = -pageHeight / 2;
            shadowEvenRotate.CenterX = pageWidth;
            shadowEvenRotate.CenterY = pageHeight;
            shadowEvenRotate.Angle = angle;

            clipShadowEvenRotate.CenterX = 0;
            clipShadowEvenRotate.CenterY = pageHeight;
            clipShadowEvenRotate.Angle = angle * 2;
            clipShadowEvenTranslate.X = pageWidth * 2;

            shadowOdd.Height = pageHeight;
            shadowOdd.Width = pageWidth;
            shadowOddRotate.CenterY = pageHeight;
            shadowOddRotate.Angle = 45;
            shadowOddTranslate.X = pageWidth;

            shadowEvenMiddle.Height = pageHeight;
            shadowOddMiddle.Height = pageHeight;


            // Clip rectangles depend on pageWidth and pageHeight, so they are rebuilt after the
            // sizes are applied.
            UpdateClipArea("evenBottom");
        }

        private void PageEvenTop_Loaded(object sender, RoutedEventArgs e)
        {
            InitPageEvenTop(sender);
        }

        /// <summary>
        /// Shared by the Loaded handler and LoadPages so the left page gets the same size and clip
        /// whether or not it has just loaded.
        /// </summary>
        private void InitPageEvenTop(object sender)
        {
            (sender as FrameworkElement).Width = pageWidth;
            (sender as FrameworkElement).Height = pageHeight;
            UpdateClipArea("evenTop");
        }

        private void PageOddBottom_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement page = (sender as FrameworkElement);
            // The odd pages set pageWidth and pageHeight from their laid-out size; every other
            // handler and UpdatePageOddTurning depend on these values.
            pageWidth = page.ActualWidth;
            pageHeight = page.ActualHeight;

            clipOddBottomRotate.CenterX = 0;
            clipOddBottomRotate.CenterY = pageHeight;
            clipOddBottomRotate.Angle = angle;
            clipOddBottomTranslate.X = pageWidth;

            UpdateClipArea("oddBottom");
        }

        private void PageOddTop_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement page = (sender as FrameworkElement);
            pageWidth = page.ActualWidth;
            pageHeight = page.ActualHeight;

            // Four frames, each 2 pixels larger than the one before, stack into a soft edge around
            // the right-hand page.
            backShadowOdd.Height = pageHeight + 2;
            backShadowOdd.Width = pageWidth + 2;

            backShadowOdd2.Height = pageHeight + 4;
            backShadowOdd2.Width = pageWidth + 4;

            backShadowOdd3.Height = pageHeight + 6;
            backShadowOdd3.Width = pageWidth + 6;

            backShadowOdd4.Height = pageHeight + 8;
            backShadowOdd4.Width = pageWidth + 8;
        }

        private void OnStartDrag(object sender, MouseEventArgs e)
        {
            // Turning forward needs a next spread; with 7 images this allows currentPage 0, 2 and
            // 4.
            if (currentPage < collection.Images.Count - 2)
            {
                FrameworkElement control = (sender as FrameworkElement);

                // Capturing the mouse keeps move and release events coming to this element while
                // the pointer leaves it during the drag.
                control.CaptureMouse();

                Mouse.GetPosition(pageOddTop);
                // Records the starting point so the first move computes its delta from where the
                // drag began.
                UpdateMousePos();

                control.MouseMove += new MouseEventHandler(UpdateMouseMove);
            }
            
        }

        // the same as above but for the back and reversing the directions
        private void OnStartDragBack(object sender, MouseEventArgs e)
        {
            // Steps back a spread and sets angle to 0, so the previous right page appears fully
            // turned and the drag can lay it back down.
            if (currentPage > 1)
            {
                currentPage -= 2;
                LoadPages();
                angle = 0;
                UpdatePageOddTurning();
                bookShadow.Opacity = 0.5;
            }

            FrameworkElement control = (sender as FrameworkElement);

            control.CaptureMouse();

            Mouse.GetPosition(pageOddTop);
            UpdateMousePos();

            // Backward drags use the same move handler as forward drags, since moving right raises
            // the angle back toward 45.
            control.MouseMove += new MouseEventHandler(UpdateMouseMove );
        }

        private void OnStopDrag(object sender, MouseEventArgs e)
        {
            // Settles the page before capture is released, so the final angle comes from the last
            // drag position.
            AnimFinishPageTurn();
            FrameworkElement control = (sender as FrameworkElement);

            control.ReleaseMouseCapture();
            pageOddTop.MouseLeave -= new MouseEventHandler(OnHideFold);
            control.MouseMove -= new MouseEventHandler(UpdateMouseMove);
        }

        private void OnStopDragBack(object sender, MouseEventArgs e)
        {
            FrameworkElement control = (sender as FrameworkElement);

            control.ReleaseMouseCapture();
            control.MouseMove -= new MouseEventHandler(UpdateMouseMoveBack );
        }

        private void OnUpdateClipArea(object sender, SizeChangedEventArgs e)
        {
            UpdateClipArea("oddBottom");
        }

        private void UpdateClipArea(string whichClip)
        {
            
            // Each key rebuilds only the clips that belong to that page; any other string changes
            // nothing.
            if ( whichClip == "oddBottom" )
            {
                // The rectangle is taller than the page, running from -pageHeight to twice
                // pageHeight, so the rotated clip still covers the page's corners.
                this.clipOddBottom.Rect = new Rect(new Point(0, -pageHeight), new Point(pageWidth, pageHeight * 2));
            }
            else if( whichClip == "evenBottom")
            {
                this.clipEvenBottom.Rect = new Rect(new Point(0, -pageHeight), new Point(pageWidth, pageHeight));
                this.clipShadowEven.Rect = new Rect(new Point(0, 0), new Point(pageWidth, pageHeight));

                this.clipShadowOdd.Rect = new Rect(new Point(0, -pageWidth), new Point(pageWidth * 2, pageHeight));
            }
            else if (whichClip == "evenTop")
            {
                this.clipEvenTop.Rect = new Rect(new Point(0, 0), new Point(pageWidth, pageHeight));
            }
        }



        private void HideShadowEven()
        {
            backShadowEven.Visibility = Visibility.Hidden;
            backShadowEven2.Visibility = Visibility.Hidden;
            backShadowEven3.Visibility = Visibility.Hidden;
            backShadowEven4.Visibility = Visibility.Hidden;
        }

        private void ShowShadowEven()
        {
            backShadowEven.Visibility = Visibility.Visible;
            backShadowEven2.Visibility = Visibility.Visible;
            backShadowEven3.Visibility = Visibility.Visible;
            backShadowEven4.Visibility = Visibility.Visible;
        }

        private void HideShadowMiddle()
        {
            middleShadow.Visibility = Visibility.Hidden;
        }

        private void ShowShadowMiddle()
        {
            middleShadow.Visibility = Visibility.Visible;
        }

        private void SetOpacityShadowEven(double opc)
        {
            backShadowEven.Opacity = opc;
            backShadowEven2.Opacity = opc;
            backShadowEven3.Opacity = opc;
            backShadowEven4.Opacity = opc;
        }

        private void AnimFinishPageTurn()
        {
            // Below 15 degrees the turn completes: angle 0 and then GetNextPhotos advances by 2.
            // Otherwise currentPage is lowered by 2 first, so GetNextPhotos' increase leaves it
            // unchanged and the page falls back flat. Example with 7 images at currentPage 2:
            // angle 10 ends at 4, angle 30 stays at 2.
            if (angle < 15)
            {
                angle = 0;
                ShowShadowEven();
            }
            else
            {
                angle = 45;
                currentPage -= 2;
            }
                // After a reload GetNextPhotos sets angle back to 45, so the new spread is drawn
                // flat.
                GetNextPhotos();
                UpdatePageOddTurning();
        }

        // a bit awkward, but this all follows from the repositioning of the mouse
        // has to change to go to the next page
        // it looks better to scroll half and move on
        private void GetNextPhotos()
        {
            // Advances only while a further spread exists; the second check then reloads and
            // resets the angle only if the new index still leaves room for images currentPage + 2.
            if (currentPage < collection.Images.Count - 2)
                currentPage += 2;

            if (currentPage < collection.Images.Count - 2)
            {
                bookShadow.Opacity = 1;
                LoadPages();
                angle = 45;
            }    
        }

        private void CalculatePositionX()
        {
            // Maps the angle linearly onto the page width: with pageWidth 300, angle 45 gives 300,
            // angle 15 gives 100 and angle 0 gives 0.
            double proc = 100 * angle / 45;
            double posX = pageWidth * proc / 100;

            referenceX = posX;

        }

        /// <summary>
        /// Lifts the corner 5 degrees while the pointer is over the page as a hint that it can be
        /// turned.
        /// </summary>
        private void OnShowFold(object sender, MouseEventArgs e)
        {
            if (currentPage < collection.Images.Count - 2)
            {
                angle = 40;
                UpdatePageOddTurning();
            }
        }

        private void OnHideFold(object sender, MouseEventArgs e)
        {
            angle = 45;
            UpdatePageOddTurning();
        }

        // takes the previous mouse position to calculate the delta

        private Point GetMouseDelta()
        {
            Point newPos = Mouse.GetPosition(pageOddTop);

            double dx = newPos.X - mouseX;
            double dy = newPos.Y - mouseY;

            return new Point(dx, dy);
        }

        // sets an internal variable like an old position for the next time
        private void UpdateMousePos()
        {
            Point position = Mouse.GetPosition(pageOddTop);

            mouseX = position.X;
            mouseY = position.Y;
        }

        // takes mouse delta and changes the angle according to the mouse movement
        // repositions the mouse vertically after each movement
        // increases / decreases shading
        // updates position of the fold
        private void UpdateMouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement control = (sender as FrameworkElement);

            Point delta = GetMouseDelta();
            // Dividing by 8 slows the fold: moving the pointer 80 pixels left lowers the angle by
            // 10 degrees.
            angle += delta.X / 8;

            // The angle is kept between 0 (page fully turned) and 45 (page flat), which the
            // transform formulas assume.
            if (angle > 45)
                angle = 45;

            if (angle < 0)
                angle = 0;

            UpdatePageOddTurning();

            if (angle <= 5)
            {
                // Near the end of a turn the book shadow fades from 1.0 at 5 degrees to 0.5 at 0
                // degrees.
                double opacity = (50 + angle * 10) / 100;
                bookShadow.Opacity = opacity;
            }
             
            // fade in shadow whit pageTurn begin
            if (currentPage == 0)
            {
                if (angle <= 0.6)
                {
                    ShowShadowEven();

                    // At angle 0.6 this gives 0.05 and at angle 0 it gives 0.11, so the back
                    // shadow grows darker as the first page closes flat.
                    double opc = (6 - (angle - 0.5) * 10) / 100;
                    SetOpacityShadowEven(opc);
                }
                else
                    HideShadowEven();
            }

            // Storing the position after each move makes the next delta incremental rather than
            // measured from the drag start.
            UpdateMousePos();

            if (!control.IsMouseCaptured)
                control.ReleaseMouseCapture();
        }

        private void UpdateMouseMoveBack(object sender, MouseEventArgs e)
        {
            FrameworkElement control = (sender as FrameworkElement);

            if (!control.IsMouseCaptured)
                control.ReleaseMouseCapture();
        }

        private void UpdatePageOddTurning()
        {
            // Each offset is referenceX - pageWidth or twice that, which is 0 when the page is
            // flat (angle 45) and -pageWidth or -2 * pageWidth when it is fully turned (angle 0).
            CalculatePositionX();

            clipOddBottomRotate.Angle = angle;
            clipOddBottomRotate.CenterX = referenceX - pageWidth;
            clipOddBottomTranslateX.X = referenceX - pageWidth;

            // The under page rotates twice as fast as the fold, going from 90 degrees when flat to
            // 0 when fully turned.
            pageEvenBottomRotate.Angle = angle * 2;
            pageEvenBottomRotate.CenterX = referenceX - pageWidth;
            pageEvenBottomTranslateX.X = referenceX * 2 - pageWidth * 2;

            shadowEvenRotate.CenterX = referenceX;
            shadowEvenRotate.Angle = angle;
            shadowEvenTranslateX.X = referenceX - pageWidth;

            clipShadowEvenRotate.Angle = angle * 2;
            clipShadowEvenRotate.CenterX = referenceX - pageWidth;
            clipShadowEvenTranslateX.X = referenceX * 2 - pageWidth * 2;

            shadowOddRotate.Angle = angle;
            // The extra 1 shifts the odd shadow's pivot one pixel right of the fold line.
            shadowOddRotate.CenterX = referenceX - pageWidth + 1;
            shadowOddTranslateX.X = referenceX - pageWidth;

            clipEvenBottomRotate.Angle = angle;
            clipEvenBottomTranslate.X = referenceX;

        }
    }

    // Helper Classes

    // Stores the paths of the images found in the book folder
    public class ImageCollection
    {
        private string location;
        /// <summary>
        /// Full paths of the image files found under location, in the order the file system lists
        /// them.
        /// </summary>
        private ObservableCollection<string> images = new ObservableCollection<string>();

        public ImageCollection()
        {
        }

        public ObservableCollection<string> Images
        {
            get
            {
                return images;
            }
        }

        public string Location
        {
            get
            {
                return location;
            }

            set
            {
                location = value;
                // Setting the location rescans at once, so Images is current as soon as the setter
                // returns.
                Reload();
            }
        }

        public string FirstImage
        {
            get
            {
                if (this.Images.Count > 0)
                    return this.Images[0];

                // An empty string is returned when no image was found.
                return "";
            }
        }

        private void Reload()
        {
            // Cleared first so a missing folder leaves an empty list rather than the images of the
            // previous location.
            this.images.Clear();

            if (System.IO.Directory.Exists(location))
            {
                System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(location);
                // Searches all subfolders, so images in nested folders join one flat sequence of
                // pages.
                foreach (System.IO.FileInfo file in info.GetFiles("*.*", System.IO.SearchOption.AllDirectories))
                {
                    if (IsImage(file))
                        this.images.Add(file.FullName);
                }
            }
        }

        private bool IsImage(System.IO.FileInfo file)
        {
            // Lower-casing makes the test ignore case, so ".JPG" is accepted; only these three
            // extensions count as images.
            string lcaseExt = file.Extension.ToLower();

            if (lcaseExt == ".jpg" || lcaseExt == ".gif" || lcaseExt == ".png")
                return true;

            return false;
        }
    }
}
