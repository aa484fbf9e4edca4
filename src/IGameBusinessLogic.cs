/*
 * Submit returns nothing and delivers its BusinessResult later through the onFinish callback.
 */
using System;

public interface IGameBusinessLogic
{
    void Submit(Action<BusinessResult> onFinish);
}
