using UnityEngine;
using AppData;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The service to handle user material logic:
/// </summary>
public class MaterialService : DomainService<UserMaterial>
{
    CRUD<MasterMaterial> masterCrud;

    /// <summary>
    /// Default constructor to initialize the service.
    /// </summary>
    public MaterialService()
    {
        crud = CRUDFactory.GetCRUDByModel<UserMaterial>();
        masterCrud = CRUDFactory.GetCRUDByModel<MasterMaterial>();
    }

    /// <summary>
    /// Get current material list of a user.
    /// </summary>
    /// <returns>User's material list.</returns>
    public List<UserMaterial> GetListMaterials()
    {
        return crud.GetListAll().ToList();
    }

    /// <summary>
    /// Get the material definition by a material id. Use this function to get information to do exchange that material.
    /// </summary>
    /// <param name="materialId">The material id.</param>
    /// <returns>Material information in master.</returns>
    public UserMaterial GetConfirmMaterial(string materialId)
    {        
        UserMaterial material = crud.FindById(materialId);
        // Only materials whose master defines a non-empty exchange target are returned; anything
        // else yields null.
        if (material != null && material.MasterMaterial.ExchangeObj.Id != string.Empty)
        {
            return material;
        }
        return null;
    }

    /// <summary>
    /// Check material is available or not to exchange.
    /// </summary>
    /// <param name="materialInfo">Material information that you want to exchange.</param>
    /// <returns>Return value holding result of the processing.</returns>
    public virtual BusinessResult CheckExchange(UserMaterial materialInfo)
    {
        BusinessResult result = new BusinessResult();
        if (materialInfo == null)
        {
            // A null material returns a result whose result field was never set to SUCCESS, so
            // ProcessExchange treats it as not exchangeable.
            return result;
        }
        // Reads the master from the database rather than the cache; a missing master record would
        // make the quantity check below throw.
        MasterMaterial masterMaterial = masterCrud.FindByIdFromDB(materialInfo.Id);
        //Check quantity
        if (materialInfo.Quantity < masterMaterial.ExchangeObj.Number)
        {
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_MATERIAL;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_MATERIAL;
            return result;
        }
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Process the exchange material in server: Check availability and update user's material, insert new user's material.
    /// </summary>
    /// <param name="materialInfo">Material information that you want to exchange.</param>
    /// <returns>Return value holding result of the processing.</returns>
    public virtual BusinessResult ProcessExchange(UserMaterial materialInfo)
    {
        BusinessResult result = CheckExchange(materialInfo);
        if (result.result == BusinessResult.SUCCESS)
        {
            MasterMaterial masterMaterial = masterCrud.FindByIdFromDB(materialInfo.Id);

            // Quantity update and the exchanged-material insert sit inside one storage
            // transaction, so both are committed together by the Commit below.
            StorageHelper.Begin();
            //Update count
            materialInfo.Quantity -= masterMaterial.ExchangeObj.Number;
            crud.Update(materialInfo);

            //Insert exchange-material
            InsertMaterial(masterMaterial.ExchangeObj.Id, 1);
            // Lanbeto log consume
			GarveTec.SinkBuilder sinkBuilder = new GarveTec.SinkBuilder();
            // The sink entry records the consumed material id and the configured exchange cost as
            // the spent amount.
            sinkBuilder.AppendEntity(new GarveTec.SinkBuilder.SinkEntity(materialInfo.MasterMaterial.Id, EntityTypeEnum.MATERIAL.ToString(), masterMaterial.ExchangeObj.Number, ActionLogType.MATERIAL_EXCHANGE.ToString()));
            GarveTec.SourceBuilder sourceBuilder = new GarveTec.SourceBuilder();
            sourceBuilder.AppendEntity(new GarveTec.SourceBuilder.SourceEntity(masterMaterial.ExchangeObj.Id, EntityTypeEnum.MATERIAL.ToString(), 1, 
            ActionLogType.MATERIAL_EXCHANGE.ToString()));
            // Extra balance fields are appended only when the exchange output is material "12";
            // its count is read after InsertMaterial, so the before-balance is derived by backing
            // out the 1 just added.
            if (masterMaterial.ExchangeObj.Id.Equals("12")){
                int mat12Count = SF.Get<MaterialService>().GetUserMaterialCount("12");
                sourceBuilder.Append("mat12_num", 1);
                sourceBuilder.Append("mat12_before_balance", EntityUtil.NumberBeforeEvent(mat12Count, 1, TypeLogEnum.SOURCE));
            }
            MaterialExchangeAction action = new MaterialExchangeAction(
                                                                   masterMaterial.Id,
                                                                   masterMaterial.ExchangeObj.Number,
                                                                   masterMaterial.ExchangeObj.Id,
                                                                   1);
            ActionWriter writer = ActionWriter.InitWithAction(action);
            writer.Write();

            // The analytics events are sent only after Commit, so they are never emitted for an
            // exchange that did not reach Commit.
            StorageHelper.Commit();
            GarveTec.LANBETOLog.LogEvent(sinkBuilder);
            GarveTec.LANBETOLog.LogEvent(sourceBuilder);
            //Update UI
            UserDataSyncService.SyncForLogic(DataLogicType.MATERIAL_LOGIC);
        }

        return result;
    }

    /// <summary>
    /// Create a new material for user. This function is used when you finish a stage, get a ticket, etc...
    /// </summary>
    /// <param name="materialId">Material id</param>
    /// <param name="quantity">How many material you will get.</param>
    public BusinessResult InsertMaterial(string materialId, int quantity)
    {
        BusinessResult result = new BusinessResult();

        //Check position quantity
        UserMaterial material = crud.FindByIdFromDB(materialId);
        if (material == null)
        {
            // A material the user has never owned starts at 0 so the addition below gives exactly
            // the granted quantity, e.g. 0 + 1 = 1.
            material = new UserMaterial{ Id = materialId, Quantity = 0};
        }
        material.Quantity += quantity;

        // Ids with no master definition are rejected before Update, so no user row is created for
        // an unknown material.
        if (material.MasterMaterial == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_MATERIAL_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_MATERIAL_NOT_FOUND;
            result.result = BusinessResult.FAIL;
            return result;
        }


        crud.Update(material);
        UserDataSyncService.SyncForLogic(DataLogicType.MATERIAL_LOGIC);
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Create a new material for user. This function is used when you finish a stage, get item ticket, etc...
    /// </summary>
    /// <param name="userMaterialIdLst">Material ids; each one is added with quantity 1.</param>
    public BusinessResult SaveFromList(List<string> userMaterialIdLst)
    {
        BusinessResult result = new BusinessResult();
        if (userMaterialIdLst != null && userMaterialIdLst.Count > 0)
        {
            // Individual InsertMaterial failures are ignored; this always reports SUCCESS, and a
            // null or empty list also succeeds.
            userMaterialIdLst.ForEach(s => InsertMaterial(s, 1));
        }
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    public void CheckListMaterial()
    {
        // Creates a zero-quantity row for every master material the user lacks, committed in one
        // transaction so the list stays complete.
        StorageHelper.Begin();
        foreach (MasterMaterial material in masterCrud.GetListAll())
        {
            UserMaterial userMaterialModel = crud.FindById(material.Id);
            if (userMaterialModel == null)
            {
                userMaterialModel = new UserMaterial
                {
                    Id = material.Id,
                    Quantity = 0
                };
                crud.Update(userMaterialModel);
            }

        }
        StorageHelper.Commit();
        UserDataSyncService.SyncForLogic(DataLogicType.MATERIAL_LOGIC);
    }

    public MasterMaterial FindMasterMaterial(string materialId)
    {
        CRUD<MasterMaterial> crud = CRUDFactory.GetCRUDByModel<MasterMaterial>();
        MasterMaterial masterMaterialModel = crud.FindById(materialId);
        if (masterMaterialModel != null)
        {
            return masterMaterialModel;
        }
        return null;
    }
    /// <summary>
    /// Returns 0 both for a zero balance and for a material with no user row.
    /// </summary>
    public int GetUserMaterialCount(string masterId)
    {
        CRUD<UserMaterial> crud = CRUDFactory.GetCRUDByModel<UserMaterial>();
        UserMaterial userMaterialModel = crud.FindById(masterId);
        if (userMaterialModel != null){
            return userMaterialModel.Quantity;
        }
        return 0;
    }
}
