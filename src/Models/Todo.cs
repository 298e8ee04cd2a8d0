namespace Models
{
    #region

    using System;
    using UnityEngine;

    #endregion

    /// <summary>
    /// Fields stay public so JsonUtility includes them; a property would be left out of ToString.
    /// </summary>
    [Serializable]
    public class Todo
    {
        public int id;
        public int userId;
        public string title;
        public bool completed;

        /// <summary>
        /// Converts the Todo to a JSON string.
        /// </summary>
        public override string ToString()
        {
            return JsonUtility.ToJson(this, true);
        }
    }
}
