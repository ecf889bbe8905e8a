using UnityEngine;
using ValnoNor.Controls;
using ValnoNor.Utils;

namespace Player
{
    /// <summary>
    /// Small helpers that put together objects as a scene or prefab file would: a name, a place under a parent,
    /// and the components and inspector values the scripts look up.
    /// </summary>
    public static class Build
    {
        public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.parent = parent.transform;
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        public static GameObject Sprite(string name, GameObject parent, string sprite, float x = 0, float y = 0, float z = 0)
        {
            GameObject go = Obj(name, parent, x, y, z);
            go.AddComponent<tk2dSprite>().SetSprite(sprite);
            return go;
        }

        /// <summary>A sprite with a blank animation of its own.</summary>
        public static GameObject Animated(string name, GameObject parent, string sprite, float x = 0, float y = 0, float z = 0)
        {
            GameObject go = Sprite(name, parent, sprite, x, y, z);
            go.AddComponent<tk2dSpriteAnimator>();
            return go;
        }

        public static BoxCollider2D Collider(GameObject go, float width, float height, float offsetX = 0, float offsetY = 0)
        {
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.offset = new Vector2(offsetX, offsetY);
            return box;
        }

        public static GameObject Button(string name, GameObject parent, float x, float y, float width = 80, float height = 60)
        {
            GameObject go = Sprite(name, parent, name, x, y);
            Collider(go, width, height);
            go.AddComponent<SB_Button>();
            return go;
        }

        /// <summary>A button with a label child for its text.</summary>
        public static GameObject LabelledButton(string name, GameObject parent, float x, float y)
        {
            GameObject go = Button(name, parent, x, y);
            Text("label", go, 0, 0);
            return go;
        }

        public static SB_TextField Text(string name, GameObject parent, float x, float y, string text = "")
        {
            SB_TextField field = Obj(name, parent, x, y).AddComponent<SB_TextField>();
            field.text = text;
            return field;
        }
    }
}
