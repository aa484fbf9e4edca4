/*
 * Declares a callback that receives a changed monster icon controller together with an action
 * type.
 */
namespace AppData
{
    public delegate void MonsterIconControllerChange(MonsterIconController after, ActionTypeEnum act);
}
