/*
 * Holds one promoted game ready to display: loaded Texture2D images alongside its text, links and
 * a new flag. It has no behavior of its own.
 */
using UnityEngine;

namespace MoreGame
{
    public class DisplayModel
    {
        public string desc;
        public Texture2D icon;
        public Texture2D banner;
        public Texture2D interstitial;
        public string textureId;
        public string launchUrl;
        public string link;
        public string appName;
        public string packageName;
        public string buttonText;
        public bool isNew;
    }
}
