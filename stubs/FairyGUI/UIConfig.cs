// Stands in for FairyGUI: UIConfig (global settings), UIContentScaler and UIObjectFactory (the
// classes that packages' items and loaders are made of).
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    /// <summary>
    /// Settings only. UIContentScaler's fields are plain statics here, and scaleFactor stays 1
    /// unless assigned, whereas FairyGUI's UIContentScaler is a component that works the factor out
    /// from the screen.
    /// </summary>
    public static class UIConfig
    {
        public static string defaultFont = string.Empty;
        public static string buttonSound;
        public static float buttonSoundVolumeScale = 1;
        public static string horizontalScrollBar;
        public static string verticalScrollBar;
        public static float defaultScrollStep = 25;
        public static bool defaultScrollBounceEffect = true;
        public static bool defaultScrollTouchEffect = true;
        public static string tooltipsWin;
        public static int defaultComboBoxVisibleItemCount = 10;
        public static string popupMenu;
        public static string popupMenu_seperator;
        public static string loaderErrorSign;
        public static string globalModalWaiting;
        public static string windowModalWaiting;
        public static bool bringWindowToFrontOnClick = true;
        public static bool renderingTextBrighterOnDesktop = true;
        public static float inputCaretSize = 1;
        public static bool allowSoftnessOnTopOrLeftSide = true;
        public static bool makePixelPerfect;
        public static int clickDragSensitivity = 2;
        public static int touchDragSensitivity = 10;
        public static int touchScrollSensitivity = 20;
        public static float modalLayerColorAlpha = 0.4f;
    }

    public class UIContentScaler
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, MatchWidth, MatchHeight }

        public static int designResolutionX = 1920;
        public static int designResolutionY = 1080;
        public static ScaleMode scaleMode;
        public static ScreenMatchMode screenMatchMode;
        public static float constantScaleFactor = 1;
        public static bool ignoreOrientation;
        public static float scaleFactor = 1;
    }

    public delegate GComponent GComponentCreator();
    public delegate GLoader GLoaderCreator();

    public static class UIObjectFactory
    {
        internal static readonly Dictionary<string, Type> packageItemExtensions = new Dictionary<string, Type>();
        internal static Type loaderType;

        /// <summary>Registers the class that the package item at url is made of.</summary>
        public static void SetPackageItemExtension(string url, Type type)
        {
            if (url == null)
                throw new ArgumentNullException(nameof(url), "Invaild url");
            packageItemExtensions[url] = type;
            UIPackage.RegisterItem(url, type);
        }

        public static void SetPackageItemExtension(string url, GComponentCreator creator)
        {
            // The creator is called once here, only to learn its type. Later objects come from
            // that type's parameterless constructor, not from the creator as in FairyGUI.
            SetPackageItemExtension(url, creator().GetType());
        }

        /// <summary>Registers the class that every GLoader is made as.</summary>
        public static void SetLoaderExtension(Type type)
        {
            loaderType = type;
        }

        public static void SetLoaderExtension(GLoaderCreator creator)
        {
            loaderType = creator().GetType();
        }

        public static void Clear()
        {
            packageItemExtensions.Clear();
            loaderType = null;
        }

        public static GLoader NewLoader()
        {
            return loaderType != null ? (GLoader)Activator.CreateInstance(loaderType) : new GLoader();
        }
    }
}
