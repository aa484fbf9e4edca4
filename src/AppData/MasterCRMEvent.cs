/*
 * Describes one CRM event: its type, time window, priority, partner ids, reception and attracting
 * images and notes, and lists of trigger and filter items, all set by ParseObject from a JSON
 * object. The properties in the second region turn stored ids into model objects. On first access
 * they look them up through CRUDFactory and cache the result. ResetRef drops the three caches so
 * the next access looks the objects up again. IsReception and IsAttracing are read from EventType,
 * and IsTimeAvailable checks StartDate and EndDate through TimeHelper.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace AppData
{
    public class MasterCRMEvent : JsonSerializer
    {
        public MasterCRMEvent()
        { } 
        
        public string Id { get; private set; }
        public string Name;
        public string Description;
        /// <summary>
        /// ParseObject passes ALL as the fallback for EventType, and ALL makes both IsReception and
        /// IsAttracing true.
        /// </summary>
        public MasterCRMEventType EventType;
        public string PartnerIOSID;
        public string PartnerADRID;
        /// <summary>
        /// StartDate and EndDate are read as longs and are used only together, in IsTimeAvailable.
        /// </summary>
        public long StartDate;
        public long EndDate;
        public int Priority;
        public int NumberFullMember;
        public bool IsFullMemberReception;
        public string ImageIdReception;
        public string ImageDownloadAppIdReception;
        public string ImageBanner1Reception;
        public string ImagePopupReception;
        public string ImageNoteReception;
        public string EventNoteReception;
        /// <summary>
        /// Raw item records from "partner_trigger_list". The Id of each item is resolved into a
        /// MasterCRMPartnerTrigger by PartnerTriggers, so this list and the resolved list are kept
        /// apart.
        /// </summary>
        public List<CommonObj.Item> PartnerTriggerList;
        public string ApiGetUrlReception;
        public string ImageIdAttracing;
        public string ImageBanner1Attracing;
        public string ImagePopupAttracing;
        public string ImageNoteAttracing;
        public string EventNoteAttracing;
        public List<CommonObj.Item> AppTriggerList;
        /// <summary>
        /// UserFilterList has a private setter, unlike most other members here, which are public
        /// fields any caller can overwrite.
        /// </summary>
        public List<CommonObj.Item> UserFilterList { get; private set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterCRMEvent>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> jsonDict = Json.Deserialize(json) as Dictionary<string, object>;
            if (jsonDict != null)
            {
                ParseObject(jsonDict);
            }
        }

        /// <summary>
        /// A null dictionary is ignored. Otherwise every member is reassigned, but the cached
        /// trigger and partner objects are left as they are until ResetRef clears them.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", string.Empty);
                Name = JsonParser.GetString(data, "name", string.Empty);
                Description = JsonParser.GetString(data, "description", string.Empty);
                PartnerIOSID = JsonParser.GetString(data, "partner_IOS", string.Empty);
                PartnerADRID = JsonParser.GetString(data, "partner_ADR", string.Empty);
                // Priority falls back to 0 when the key is absent.
                Priority = JsonParser.GetInt(data, "priority", 0);
                EventType = JsonParser.ParseEnum(JsonParser.GetString(data, "event_type", string.Empty),
                    MasterCRMEventType.ALL);
                StartDate = JsonParser.GetLong(data, "start_date");
                EndDate = JsonParser.GetLong(data, "end_date");
                IsFullMemberReception = JsonParser.GetBool(data, "is_full_member_reception");
                ImageIdReception = JsonParser.GetString(data, "image_id_reception", string.Empty);
                ImageDownloadAppIdReception = JsonParser.GetString(data, "image_download_app_id_reception", string.Empty);
                ImageBanner1Reception = JsonParser.GetString(data, "image_banner1_reception", string.Empty);
                ImagePopupReception = JsonParser.GetString(data, "image_popup_reception", string.Empty);
                ImageNoteReception = JsonParser.GetString(data, "image_note_reception", string.Empty);
                EventNoteReception = JsonParser.GetString(data, "event_note_reception", string.Empty);
                PartnerTriggerList = CommonObj.Item.ParseList(
                    JsonParser.GetListDict(data, "partner_trigger_list"));
                ApiGetUrlReception = JsonParser.GetString(data, "api_get_url_reception", string.Empty);
                ImageIdAttracing = JsonParser.GetString(data, "image_id_attracing", string.Empty);
                ImageBanner1Attracing = JsonParser.GetString(data, "image_banner1_attracing", string.Empty);
                ImagePopupAttracing = JsonParser.GetString(data, "image_popup_attracing", string.Empty);
                ImageNoteAttracing = JsonParser.GetString(data, "image_note_attracing", string.Empty);
                EventNoteAttracing = JsonParser.GetString(data, "event_note_attracing", string.Empty); 
                AppTriggerList = CommonObj.Item.ParseList(
                    JsonParser.GetListDict(data, "app_trigger_list"));
                // NumberFullMember comes from the "number_full_member_reception" key.
                NumberFullMember = JsonParser.GetInt(data, "number_full_member_reception");
                UserFilterList = CommonObj.Item.ParseList(
                    JsonParser.GetListDict(data, "user_filter_list"));
            }
        }

        #region 

        /// <summary>
        /// A null value means not resolved yet; the field is public, so outside code can also clear
        /// or replace it.
        /// </summary>
        public List<MasterCRMPartnerTrigger> _partnerTriggers;
        
        /// <summary>
        /// Built once: each item Id in PartnerTriggerList is looked up and any id with no matching
        /// record is dropped, so three items with one unknown id give a list of two. An empty
        /// result is still cached, so later lookups are not retried before ResetRef.
        /// </summary>
        public List<MasterCRMPartnerTrigger> PartnerTriggers
        {
            get
            {
                if (_partnerTriggers == null)
                {
                    _partnerTriggers = new List<MasterCRMPartnerTrigger>();
                    foreach (var partnerTriggerItem in PartnerTriggerList)
                    {
                        var partnerTrigger = CRUDFactory.GetCRUDByModel<MasterCRMPartnerTrigger>()
                            .FindById(partnerTriggerItem.Id);
                        if (partnerTrigger != null)
                        {
                            _partnerTriggers.Add(partnerTrigger);
                        }
                    }
                }

                return _partnerTriggers;
            }
        }

        public List<MasterCRMAppTrigger> _appTriggers;
        
        /// <summary>
        /// Resolved the same way as PartnerTriggers, from AppTriggerList through the CRUD object
        /// for MasterCRMAppTrigger, dropping ids that find no record.
        /// </summary>
        public List<MasterCRMAppTrigger> AppTriggers
        {
            get
            {
                if (_appTriggers == null)
                {
                    _appTriggers = new List<MasterCRMAppTrigger>();
                    foreach (var appTriggerItem in AppTriggerList)
                    {
                        var appTrigger = CRUDFactory.GetCRUDByModel<MasterCRMAppTrigger>().FindById(appTriggerItem.Id);
                        if (appTrigger != null)
                        {
                            _appTriggers.Add(appTrigger);
                        }
                    }
                }
                return _appTriggers;
            }
        }

        public MasterCRMPartner _partner;
        /// <summary>
        /// Only a found partner is cached. If FindById returns null, _partner stays null, and every
        /// later access runs the platform check and lookup again.
        /// </summary>
        public MasterCRMPartner Partner
        {
            get
            {
                if (_partner == null)
                {
                    // On iOS devices the partner is resolved through PartnerIOSID when one is set;
                    // otherwise the Android partner id is used.
                    var partnerId = Application.platform == RuntimePlatform.IPhonePlayer &&
                                    !string.IsNullOrEmpty(PartnerIOSID)
                        ? PartnerIOSID
                        : PartnerADRID;
                    _partner = CRUDFactory.GetCRUDByModel<MasterCRMPartner>()
                        .FindById(partnerId);
                }
                return _partner;
            }
        }

        /// <summary>
        /// Reception and attracting are not exclusive: an ALL event reports true for both
        /// properties.
        /// </summary>
        public bool IsReception => EventType == MasterCRMEventType.ALL || EventType == MasterCRMEventType.Reception;

        public bool IsAttracing => EventType == MasterCRMEventType.ALL || EventType == MasterCRMEventType.Attracting;

        /// <summary>
        /// The time window check is delegated to TimeHelper.InDate, with null passed as its third
        /// argument.
        /// </summary>
        public bool IsTimeAvailable()
        {
            return TimeHelper.InDate(StartDate, EndDate, null);
        }

        /// <summary>
        /// Call this after re-parsing or after the stored data changes; otherwise the cached lists
        /// and partner keep objects resolved from the earlier ids.
        /// </summary>
        public void ResetRef()
        {
            _appTriggers = null;
            _partnerTriggers = null;
            _partner = null;
        }

        #endregion
    } // class: MasterCRMEvent

} // namespace: AppData
