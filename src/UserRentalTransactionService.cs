/*
 * Stores rental transaction records keyed by session id, and asks RentalService about each stored
 * transaction. The constructor leaves fda unset, so Init must run before any other method.
 * CreateUserRentalTransaction inserts only when no record with the same id exists. Records are
 * removed either by session id or by user monster id.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Diagnostics;
using System.Runtime;
using System.Collections.Generic;
using System.Linq;
using AppData;

public class UserRentalTransactionService : DomainService<UserRentalTransaction>, BriteLix.IService
{
    #region Common Function

    public UserRentalTransactionService()
    {
       
    }

    /// <summary>
    /// Sets the record store; this is the setup step for the service, separate from construction.
    /// </summary>
    public void Init()
    {
        fda = CRUDFactory.GetCRUDByModel<UserRentalTransaction>();
    }

    public void Insert(UserRentalTransaction userRentalTransaction)
    {        
        fda.Insert(userRentalTransaction);        
    }

    /// <summary>
    /// True only when the argument is non-null and a stored record has its Id.
    /// </summary>
    public bool CheckUserRentalTransaction(UserRentalTransaction userRentalTransaction)
    {
        if(userRentalTransaction != null)
        {
            UserRentalTransaction entity = fda.FindById(userRentalTransaction.Id);
            if (entity != null)
            {
                return true;
            }
            else
            {               
                return false;
            }
        }
        else
        {
            return false;
        }
        
    }


    /// <summary>
    /// sessionID becomes the record Id, so a second call with the same session id leaves the first
    /// record as it was.
    /// </summary>
    public void CreateUserRentalTransaction(string sessionID, string userMonsterID, RentalTransisionStatus status, RentalStatusTypeEnum rentalStatus)
    {
        UserRentalTransaction newUserRentalTransaction = new UserRentalTransaction();
        newUserRentalTransaction.Id = sessionID;
        newUserRentalTransaction.UserMonsterID = userMonsterID;
        newUserRentalTransaction.Status = status;
        newUserRentalTransaction.RentalStatus = rentalStatus;
            
        if (newUserRentalTransaction != null)
        {
            if (!CheckUserRentalTransaction(newUserRentalTransaction))
            { 
                Insert(newUserRentalTransaction);
            }
        }
    }


    public void DeleteStatusRental(string sessionID)
    {
        // Nothing is deleted when sessionID is empty or the device reports no network
        // reachability, so the record stays stored while offline.
        if (!string.IsNullOrEmpty(sessionID) && Application.internetReachability != NetworkReachability.NotReachable)
        {

            UserRentalTransaction entityItemData = fda.FindById(sessionID);
            if (entityItemData != null)
            {
                fda.Delete(entityItemData);
                
            }            
            
        }
    }
    public void DeleteUserRentalTransaction(string userMonsterID)
    {     
        if (!string.IsNullOrEmpty(userMonsterID))
        {           
            // Every record whose UserMonsterID matches is deleted by its Id; when none match,
            // nothing changes.
            List<UserRentalTransaction> transactionListUserRental = fda.GetListAll();
            if(transactionListUserRental != null && transactionListUserRental.Count > 0)
            {
                transactionListUserRental = transactionListUserRental.Where(monster => monster.UserMonsterID == userMonsterID).ToList();
                if(transactionListUserRental != null && transactionListUserRental.Count > 0)
                {
                    for(int i = 0; i < transactionListUserRental.Count;i++)
                    {
                        fda.Delete(transactionListUserRental[i].Id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts one GetTransaction request per stored record, passing its Id and the name of its
    /// RentalStatus, with callback as the handler. Returns true whenever the list is non-null, even
    /// if it is empty. Returns false when the list is null or an exception is caught and logged.
    /// </summary>
    public bool CheckUserRentalTransactionIsExisted()
    {
        try{
            List<UserRentalTransaction> transactionListUserRental = fda.GetListAll();
            if(transactionListUserRental != null)
            {
                for(int i = 0; i < transactionListUserRental.Count;i++)
                {
                    UnityEngine.Debug.LogError(transactionListUserRental[i].Id);
                    SF.Get<RentalService>().GetTransaction(transactionListUserRental[i].Id,transactionListUserRental[i].RentalStatus.ToString(),callback);                
                    
                }
                return true;
            }
        }
        catch(Exception ex)
        {
            Logger.Log(ex.Message);
        }
        return false;
    }

    /// <summary>
    /// Completion handler given to GetTransaction; it logs a fixed message and does not read the
    /// result.
    /// </summary>
    public void callback(RentalService.RentalServiceResult re)
    {
        UnityEngine.Debug.LogError("Finish sync data err rental");
    }

    public void CheckMonsterNeedSyncInfo()
    {
        // This call already sends one GetTransaction request per stored record before the list is
        // read again.
        if(CheckUserRentalTransactionIsExisted())
        {
            List<UserRentalTransaction> transactionListUserRental = fda.GetListAll();
            if(transactionListUserRental != null && transactionListUserRental.Count > 0)
            {
                for(int i =0; i < transactionListUserRental.Count;i++)
                {
                                       
                }
            }
        }
    }

    #endregion
}
