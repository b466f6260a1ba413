using System;

namespace com.galnoria.iqtools.UserControls
{
    /// <summary>
    /// Pack URIs of the images shipped in this assembly's Resources folder.
    /// </summary>
    public static class IQToolResourceManager
    {
        /// <summary>
        /// The resource is Resources/{name}.png; "IconUrl" is a blank placeholder window icon.
        /// </summary>
        public static Uri GetUri(string name)
        {
            return new Uri("pack://application:,,,/iqtoolcontrol;component/Resources/" + name + ".png", UriKind.Absolute);
        }
    }
}
