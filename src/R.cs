/*
 * Holds either a plain action or a float-taking action; the constructor that is used decides which
 * one is set.
 */
using System;
using UnityEngine;

public class R
{
  public Action action;
  public Action<float> lerpAction;

  public R(Action action)
  {
    this.action = action;
  }
  public R(Action<float> action)
  {
    this.lerpAction = action;
  }
}
