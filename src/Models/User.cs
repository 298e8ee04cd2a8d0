/*
 * Serializable record of one user, whose ToString renders all six public fields as indented JSON
 * through Unity's JsonUtility.
 */
namespace Models
{
    #region

    using System;
    using UnityEngine;

    #endregion

    [Serializable]
    public class User
    {
        public int id;
        public string name;
        public string username;
        public string email;
        public string phone;
        public string website;

        /// <summary>
        /// Converts the User to a JSON string.
        /// </summary>
        public override string ToString()
        {
            return JsonUtility.ToJson(this, true);
        }
    }
}
