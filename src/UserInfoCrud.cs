 /*
  * Stores UserInfo through UserCRUD and passes true as the second argument on insert, update and
  * delete. Insert and update first copy the argument with ObjectUtils.CloneObject.
  */
 using AppData;
 using UnityEngine;

 public class UserInfoCrud : UserCRUD<UserInfo>
 {
	public UserInfoCrud() {}

     public override UserInfo Insert(UserInfo t, System.Action finishCallback = null, CRUDActionResult result = null)
     {
         // The base receives the clone, not t itself.
         UserInfo value = ObjectUtils.CloneObject<UserInfo>(t);
         return Insert(value, true, finishCallback, result);
     }

     public override UserInfo Update(UserInfo t, System.Action finishCallback = null, CRUDActionResult result = null)
     {
         UserInfo value = ObjectUtils.CloneObject<UserInfo>(t);
         return Update(value, true, finishCallback, result);
     }

     public override void Delete(string idl, System.Action finishCallback = null, CRUDActionResult result = null)
     {
         Delete(idl, true, finishCallback, result);
     }
 }
