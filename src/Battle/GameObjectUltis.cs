using UnityEngine;

namespace Battle
{
    public static class GameObjectUltis
    {
        /// <summary>Sets the active state only when it differs (so OnEnable/OnDisable run only on a change).</summary>
        public static void SetActiveIfNot(this GameObject obj, bool active)
        {
            if (obj != null && obj.activeSelf != active)
            {
                obj.SetActive(active);
            }
        }

        /// <summary>The nearest ancestor (not the object itself) named parentName, or null when there is none.</summary>
        public static GameObject GetParent(this GameObject obj, string parentName)
        {
            Transform parent = obj != null ? obj.transform.parent : null;
            while (parent != null && parent.name != parentName)
            {
                parent = parent.parent;
            }
            return parent != null ? parent.gameObject : null;
        }

        /// <summary>Sets the text of every child named childName under the component's object.</summary>
        public static void TextForChildren(Component parent, string childName, string text)
        {
            if (parent == null)
            {
                return;
            }
            foreach (Transform child in parent.GetComponentsInChildren<Transform>(true))
            {
                if (child.name != childName)
                {
                    continue;
                }
                UnityEngine.UI.Text label = child.GetComponent<UnityEngine.UI.Text>();
                if (label != null)
                {
                    label.text = text;
                }
                TMPro.TMP_Text labelPro = child.GetComponent<TMPro.TMP_Text>();
                if (labelPro != null)
                {
                    labelPro.text = text;
                }
            }
        }
    }
}
