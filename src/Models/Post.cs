namespace Models
{
    #region

    using System;
    using UnityEngine;

    #endregion

    [Serializable]
    public class Post
    {
        public int id;
        public int userId;
        public string title;
        public string body;

        /// <summary>
        /// Converts the Post to a JSON string.
        /// </summary>
        public override string ToString()
        {
            // Indented JSON from JsonUtility; renaming a field renames its key in the output.
            return JsonUtility.ToJson(this, true);
        }
    }
}
