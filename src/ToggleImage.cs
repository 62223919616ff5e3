/*
 * Grid showing one of two images, chosen by IsYes. Each property change reaches OnPropertyChanged,
 * which runs the matching update method; every update ends by reapplying the toggle, so the shown
 * image stays consistent whatever order the three properties are set in. On Android a second
 * image, added after the first and so drawn above it, holds ImageYes and is shown or hidden by
 * opacity while the first keeps ImageNo. On other platforms a single image swaps its Source.
 */
using System.IO;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using System.Net.Http;

namespace VKApp
{
    public class ToggleImage : Grid
    {
        Image _image;
        /// <summary>
        /// Created only on Android; on other platforms it stays null and no code reaches it.
        /// </summary>
        Image _image2;

        public static readonly BindableProperty ImageNoProperty = BindableProperty.Create(
            propertyName: "ImageNoProperty",
            returnType: typeof(ImageSource),
            declaringType: typeof(ToggleImage),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public ImageSource ImageNo
        {
            get { return (ImageSource)GetValue(ImageNoProperty); }
            set { SetValue(ImageNoProperty, value); }
        }

        public static readonly BindableProperty ImageYesProperty = BindableProperty.Create(
            propertyName: "ImageYesProperty",
            returnType: typeof(ImageSource),
            declaringType: typeof(ToggleImage),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public ImageSource ImageYes
        {
            get { return (ImageSource)GetValue(ImageYesProperty); }
            set { SetValue(ImageYesProperty, value); }
        }

        public static readonly BindableProperty IsYesProperty = BindableProperty.Create(
            propertyName: "IsYesProperty",
            returnType: typeof(bool),
            declaringType: typeof(ToggleImage),
            defaultValue: false, defaultBindingMode: BindingMode.OneWay);
        
        public bool IsYes
        {
            get { return (bool)GetValue(IsYesProperty); }
            set { SetValue(IsYesProperty, value); }
        }

        public ToggleImage()
        {
            _image = new Image();
            Children.Add(_image);
            
            if (Device.OS == TargetPlatform.Android)
            {
                _image2 = new Image();
                Children.Add(_image2);
            }
        }

        /// <summary>
        /// The comparisons use each property's registered name, which is what Xamarin passes here
        /// when a bindable property changes.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == ImageNoProperty.PropertyName)
                UpdateImageNo();
            if (propertyName == ImageYesProperty.PropertyName)
                UpdateImageYes();
            if (propertyName == IsYesProperty.PropertyName)
                ToogleImage();
        }

        void UpdateImageNo()
        {
            _image.Source = ImageNo;
            // On non-Android platforms ToogleImage sets the shown source, so a new ImageNo must go
            // through it, or the image would show ImageNo even while IsYes is true.
            ToogleImage();
        }

        void UpdateImageYes()
        {
            if (Device.OS == TargetPlatform.Android)
                _image2.Source = ImageYes;
            ToogleImage();
        }

        /// <summary>
        /// Example on Android: IsYes true gives the top image opacity 1, covering ImageNo; false
        /// gives 0, revealing ImageNo beneath.
        /// </summary>
        void ToogleImage()
        {
            if (Device.OS == TargetPlatform.Android)
                _image2.Opacity = IsYes ? 1 : 0;
            else
                _image.Source = IsYes ? ImageYes : ImageNo;
        }
    }

}
