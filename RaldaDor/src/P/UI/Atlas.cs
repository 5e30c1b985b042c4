// Sprite atlas asset that AtlasImage and AtlasManager look sprites up in by name.
using System.Collections.Generic;
using UnityEngine;

namespace P.UI
{
    public class Atlas : ScriptableObject
    {
        public List<Sprite> sprites;

        /// <summary>
        /// Returns the first sprite with that name, or null when none has it.
        /// </summary>
        public Sprite GetSprite(string name)
        {
            return sprites.Find(s => s.name == name);
        }
    }
}
