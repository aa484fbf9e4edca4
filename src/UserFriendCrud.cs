 /*
  * Keeps UserFriend records keyed by string id in the inherited dict. Updates are routed to
  * Insert, and deletes by object are routed to deletes by id. The long-id overloads throw instead.
  * A delete first drops the in-memory entry. Then, when isPersistent is set, it removes the stored
  * record, either inside ThreadUtil.Run or inline when no callback is given.
  */
 using AppData;
 using System.Collections.Generic;
 using UnityEngine;

 public class UserFriendCrud : UserCRUD<UserFriend>
 {
     public UserFriendCrud()    {  }

     #region find and insert
     /// <summary>
     /// Returns null rather than throwing when the id is absent.
     /// </summary>
     public UserFriend FindById(string id)
     {
         if(dict.ContainsKey(id))
             return dict[id];
         return null;
     }

     /// <summary>
     /// Forwards to the four-argument Insert with false as its second argument.
     /// </summary>
     public override UserFriend Insert(UserFriend t, System.Action finishCallback = null, CRUDActionResult result = null)
     {
         return Insert(t,false, finishCallback, result);
     }
     #endregion

     #region delete

     public virtual void Delete(long idl)
     {
         throw new System.Exception("Dont use this method, id must be string");
     }

     /// <summary>
     /// The dict entry is removed before storage is touched, so FindById already returns null while
     /// a background delete is still pending.
     /// </summary>
     public override void Delete(string id, System.Action finishCallback = null, CRUDActionResult result = null)
     {	
         if(dict.ContainsKey(id))
             dict.Remove(id);
         if(isPersistent)
         {
             if(finishCallback != null)
             {
                 // With a callback, the storage delete and result.SetResult run inside
                 // ThreadUtil.Run. finishCallback is handed to Loom.QueueOnMainThread only after
                 // the result is set.
                 ThreadUtil.Run(()=>{  
                     bool deleted = StorageManager.DeleteResource(tableName, id, isUser);
                             if(result != null)
                                 result.SetResult(deleted);
                             Loom.QueueOnMainThread(() => finishCallback());
                 });
             }else
             {
                 // Without a callback the delete runs inline, so result is set before this method
                 // returns.
                 bool deleted = StorageManager.DeleteResource(tableName, id, isUser);
                             if(result != null)
                                 result.SetResult(deleted);
             }
         }
     }

     public virtual void DeleteList(List<long> list, CRUDActionResult result = null)
     {
         throw new System.Exception("Dont use this method, id must be string");
     }

     /// <summary>
     /// Each id is deleted without a callback, so every storage delete runs inline. If list holds
     /// three ids, the shared result ends with the outcome for the third.
     /// </summary>
     public override void DeleteList(List<string> list, CRUDActionResult result = null)
     {
         foreach(var id in list)
         {
             Delete(id, null, result);
         }
     }

     public override void Delete(UserFriend t, System.Action finishCallback = null, CRUDActionResult result = null)
     {
         Delete(t.Id, finishCallback, result);
     }

     #endregion

     #region  update
     /// <summary>
     /// Update reuses Insert, so it also sends false as the second argument.
     /// </summary>
     public override UserFriend Update(UserFriend t, System.Action finishCallback = null, CRUDActionResult result = null)
     {
         return Insert(t, finishCallback, result);
     }

     #endregion
 }
