/*
 * Runtime hierarchy browser. Refesh snapshots the loaded scene objects into GameObjectModel
 * entries. Show(trans) then fills hierarchys with the direct children of trans and parents with
 * the chain from trans up to the root. Clicking an entry drills into it. Each model mirrors a name
 * and active flag, and setting IsActive changes the real object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding.Model;
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;
using Battle;
using TMPro;
using AppData;
using Spine.Unity;


namespace HierarchyView
{
    public class DialogHierarchyViewModel : DialogContext
    {
        /// <summary>
        /// Refesh clears this and rebuilds it, so entries from earlier shows are dropped.
        /// </summary>
        public List<GameObjectModel> gameObjectModels;

        public ObservableCollection<GameObjectModel> hierarchys = new ObservableCollection<GameObjectModel>();
        public ObservableCollection<GameObjectModel> parents = new ObservableCollection<GameObjectModel>();

        public GameObjectModel curObject;

        public DialogHierarchyViewModel()
        {
        }

        
        [Show]
        public void Refesh()
        {
            gameObjectModels.Clear();
            // FindObjectsOfType returns only active objects; starting from roots and using
            // GetComponentsInChildren(true) also picks up inactive descendants, each root
            // included.
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
            {
                if (go.transform.parent != null)
                {
                    continue;
                }
                foreach (Transform tran in go.GetComponentsInChildren<Transform>(true))
                {
                    gameObjectModels.Add(new GameObjectModel().Setup(tran));
                }
            }
            // With no argument it lists the root entries, because their stored parent is null.
            Show();
        }

        public override void AfterShow()
        {
            base.AfterShow();

            Refesh();
        }

        public void OnClickExit()
        {
            this.Hide();
        }

        public void OnSearch()
        {

        }

        void Show(Transform trans = null)
        {
            // The parent is the one stored at Setup time, and entries whose transform has since
            // been destroyed are filtered out.
            var list = gameObjectModels
                .Where(g => g.transform != null && g.parent == trans)
                .ToList();


            var parentList = new List<GameObjectModel>();
            Transform current = trans;
            var pathToRoot = new List<Transform>();
            // The walk starts with trans itself, so for the path A/B/C with C selected the
            // breadcrumb is C, B, A.
            while (true)
            {
                if(current == null)
                {
                    break;
                }
                pathToRoot.Add(current);
                current = current.parent;
            }
            foreach (var ancestor in pathToRoot)
            {
                // Ancestors with no snapshot entry are skipped.
                var parentModel = gameObjectModels.FirstOrDefault(g => g.transform == ancestor);
                if (parentModel != null)
                {
                    parentList.Add(parentModel);
                }
            }

            hierarchys.Clear();
            parents.Clear();
            hierarchys.Add(list);
            parents.Add(parentList);
        }

        public void OnClickGameMode(GameObjectModel model)
        {
            Show(model.transform);
        }
    }

    [Serializable]
    public class GameObjectModel : ObservableObject
    {
        public Transform transform;

        public Transform parent;

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // The equality check skips redundant notifications.
                if (value == _name) return;
                _name = value;
                NotifyProperty("Name", value);
            }
        }

        private bool _isActive;
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                if (value == _isActive) return;
                _isActive = value;
                if(transform != null)
                {
                    // Setting the flag activates or deactivates the real GameObject, so toggling
                    // it in the UI changes the scene.
                    transform.gameObject.SetActiveIfNot(_isActive);
                }
                NotifyProperty("IsActive", value);
            }
        }

        /// <summary>
        /// A null transform leaves the model empty, and Show later filters it out; returning this
        /// lets Refesh build and add an entry in one expression.
        /// </summary>
        public GameObjectModel Setup(Transform tran)
        {
            if (tran == null)
                return this;

            transform = tran;
            parent = tran.parent;
            Name = transform.name;
            // Assigning through the property also calls into the GameObject, with the value it
            // already has.
            IsActive = transform.gameObject.activeSelf;

            return this;
        }

    }
}
