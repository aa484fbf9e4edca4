/*
 * Binds to an enumerable DataSource property and copies its items into a list. It lets a
 * horizontal scroll view wrap around by moving an end child to the other end, clearing that
 * child's data and recentring the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;


public class ScrollViewWrapContent : BindingBase
{

    public int currentPage;

    protected bool IsInit;

    public bool OneTime;

    public bool IsLoaded = false;




    [HideInInspector]
    public BindingInfo SourceBinding = new BindingInfo
    {
        BindingName = "DataSource",
    };

    private List<object> DataList;
    public ScrollRect scrollRect;
    void Awake()
    {
        Init();
    }

    public override void Init()
    {
        // Awake and outside callers may both call Init; the flag keeps the binding from being set
        // up twice.
        if (IsInit)
            return;
        IsInit = true;

        SourceBinding.Action = UpdateSource;
        SourceBinding.Filters = BindingFilter.Properties;
        SourceBinding.FilterTypes = new[] { typeof(IEnumerable) };
    }
    protected void UpdateSource(object value)
    {
        // A null value keeps the earlier list and only runs StartView again.
        if (value != null)
        {
            DataList = new List<object>();
            IEnumerable enumerable = value as IEnumerable;
            foreach (object enumerableValue in enumerable)
            {
                DataList.Add(enumerableValue);
            }
        }
        StartView();
    }
    public void StartView()
    {
        if (DataList == null || DataList.Count < 1)
        {
            return;
        }
    }
    public void SwitchLeft()
    {
        // Moves the first child to the end, so children A, B, C become B, C, A. The moved child's
        // data context is cleared and the view is recentred at 0.5.
        Transform tempTransform = this.gameObject.transform.GetChild(0);
        tempTransform.SetAsLastSibling();
        tempTransform.GetComponentInChildren<BindingContext>().DataInstance = null;
        scrollRect.horizontalNormalizedPosition = 0.5f;
    }
    public void SwitchRight()
    {
        // Mirrors SwitchLeft: the last child moves to the front.
        Transform tempTransform = this.gameObject.transform.GetChild(this.gameObject.transform.childCount - 1);
        tempTransform.SetAsFirstSibling();
        tempTransform.GetComponentInChildren<BindingContext>().DataInstance = null;
        scrollRect.horizontalNormalizedPosition = 0.5f;
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
