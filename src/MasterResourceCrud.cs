 /*
  * Deletes a MasterResource's file along with its record. The file path is PathHelper.FilePath
  * joined with the resource's FileName, and the file is deleted before the base CRUD delete runs.
  */
 using System.Collections.Generic;
 using AppData;
 using UnityEngine;
 using System.IO;

 public class MasterResourceCrud : CRUD<MasterResource>
 {
     public MasterResourceCrud() {}

     /// <summary>
     /// The file is deleted only when the id is still in dict, because FileName comes from that
     /// cached entry. The base Delete runs either way.
     /// </summary>
     public override   void Delete(string idl, System.Action finishCallback = null, CRUDActionResult result = null)
     {
         var oId = idl.ToString();
         if(dict.ContainsKey(oId))
         {
             MasterResource mRes = dict[oId];
             StorageManager.DeleteDataFromDisk(Path.Combine(PathHelper.FilePath , mRes.FileName));
         }
         base.Delete(idl, finishCallback, result);
     }

     /// <summary>
     /// Uses the given object's FileName directly, with no dict lookup.
     /// </summary>
     public override   void Delete(MasterResource t, System.Action finishCallback = null, CRUDActionResult result = null)
     {
         StorageManager.DeleteDataFromDisk(Path.Combine(PathHelper.FilePath , t.FileName));
         base.Delete(t, finishCallback, result);
     }

     /// <summary>
     /// Goes through the id overload for each entry so each file is removed. No finish callback is
     /// passed.
     /// </summary>
     public override   void DeleteList(List<string> list, CRUDActionResult result = null)
     {
         foreach(var id in list)
         {
             Delete(id, null, result);
         }
     }

     /// <summary>
     /// Keeps each non-null entry but clears its resource URL, and removes keys whose value is
     /// null.
     /// </summary>
     public override void OptimizeCache()
     {
         var temp  = dict.GetAll();
        
         foreach(var e in temp)
         {
             if(e.Value != null)
                 e.Value.SetNullResourceUrl();
             else
                dict.Remove(e.Key);
      }
     }
 }
