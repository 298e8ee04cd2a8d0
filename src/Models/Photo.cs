namespace Models
{
    #region

    using System;
    using UnityEngine;

    #endregion

    /// <summary>
    /// JsonUtility only writes public fields, so every field here appears in ToString output.
    /// </summary>
    [Serializable]
    public class Photo
    {
        public int albumId;
        public int id;
        public string title;
        public string url;
        public string thumbnailUrl;

        /// <summary>
        /// Converts the Photo to a JSON string.
        /// </summary>
        public override string ToString()
        {
            return JsonUtility.ToJson(this, true);
        }
    }
}
