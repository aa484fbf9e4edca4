using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[BasicViewAttribute]
public class TestCrash : BetterBehaviour
{
    public List<NcAttachPrefab> prefabs;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

	void OnGUI()
	{
		for (int i = 0; i < prefabs.Count; i++)
		{
			if (GUI.Button(new Rect(0, i * 150, 100, 100), prefabs[i].name))
			{
				prefabs[i].enabled = true;
			}  
		}
	}

    [Show]
    public void ShowF()
    {
        ThreadUtil.ForceRun(() => { 
            int a = 0;
            int b = 10;
            int c = b/a;
        }, () => {
            
        });
    }

}
