/*
 * Holds small data classes, nested in CommonObj, that convert between JSON already parsed into
 * Dictionary<string, object> form and typed properties. Most of them follow one pattern. A
 * constructor reads fixed keys through JsonParser, a static ParseList casts each element of a
 * List<object> to a dictionary and builds one instance per element, ToDict writes the properties
 * back under keys, and a static ToList maps a typed list through ToDict. Several add a shallow
 * Copy. ItemDateTime turns date text into Unix seconds and filters its list, Reward can expand a
 * MasterGameReward record, and MonsterObj is filled from a UserMonster and only written out.
 */
using System.Collections.Generic;
using System.Linq;
using AppData;
/// <summary>
/// CommonObj.cs
/// </summary>
public class CommonObj
{
    #region [CommonObj]

    /// <summary>
    /// 资源对象，有资源ID和数量。
    /// </summary>
    public class ItemNum
    {
        /// <summary>
        /// Leaves Id null and Num at zero until the properties are assigned, which suits object
        /// initializers.
        /// </summary>
        public ItemNum()
        {

        }

        /// <summary>
        /// Builds an entry straight from an id and a count, with no dictionary lookup involved.
        /// </summary>
        public ItemNum(string _id, int _num)
        {
            Id = _id;
            Num = _num;
        }

        /// <summary>
        /// Reads one id/count pair from a parsed JSON object. A null dictionary does not throw; the
        /// instance simply keeps Id null and Num 0.
        /// </summary>
        public ItemNum(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                // The id may arrive under either "object_id" or "id", and "object_id" wins when
                // both are present. For {"object_id":"a","id":"b","num":2} the result is Id "a",
                // Num 2. Because of this, dictionaries written by ObjNum.ToDict and by this
                // class's own ToDict both read back correctly.
                if (data1.ContainsKey("object_id"))
                {
                    this.Id = JsonParser.GetString(data1, "object_id");
                }
                else
                {
                    this.Id = JsonParser.GetString(data1, "id");
                }
                // Num is read from "num" the same way whichever id key was used.
                this.Num = JsonParser.GetInt(data1, "num");
            }
        }

        /// <summary>
        /// 物体资源ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 物品资源的数量
        /// </summary>
        public int Num { get; set; }

        #region [インスタンスメソッド]
        public ItemNum Copy()
        {
            // MemberwiseClone makes a shallow copy. With only a string and an int as state,
            // changing a property on the copy never affects the source.
            return (ItemNum)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List的资源对象
        /// </summary>
        public static List<ItemNum> ParseList(List<object> list)
        {
            // Each element of list must be a Dictionary<string, object> or null, because the cast
            // below throws InvalidCastException for anything else. A null list throws as soon as
            // the foreach starts, so callers must pass at least an empty list.
            List<ItemNum> res = new List<ItemNum>();

            foreach (var item in list)
            {
                // Casting a null element yields null, and the constructor turns that into an entry
                // with default values instead of skipping it. The output therefore always has
                // exactly as many entries as the input.
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemNum o = new ItemNum(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// The id is always written under "id", even when it was read from "object_id". Since the
        /// constructor accepts both keys, reading the result back still gives the same Id and Num.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"id",Id},
                {"num",Num}
            };
        }

        /// <summary>
        /// Output order matches input order, and each element becomes a fresh dictionary from
        /// ToDict. The list must not be null; only some of the other ToList methods here guard
        /// against that.
        /// </summary>
        public static List<object> ToList(List<ItemNum> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        /// <summary>
        /// Converts to an ObjNum with the same Id and Num. Serializing that result with
        /// ObjNum.ToDict writes the id as "object_id" instead of "id".
        /// </summary>
        public ObjNum ToObjNum()
        {
            return new ObjNum { Id = Id, Num = Num };
        }
        #endregion

    }

    /// <summary>
    /// 资源对象，Id是奖励ID，还有一个概率
    /// </summary>
    public class ItemRate
    {
        /// <summary>
        /// Leaves Id null and Rate zero until they are set.
        /// </summary>
        public ItemRate()
        {

        }

        /// <summary>
        /// Reads "id" and "rate" into Id and the integer Rate. A null dictionary keeps both
        /// defaults.
        /// </summary>
        public ItemRate(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                this.Id = JsonParser.GetString(data1, "id");
                this.Rate = JsonParser.GetInt(data1, "rate");
            }
        }

        /// <summary>
        /// 项目ResourceId
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 道具比率
        /// </summary>
        public int Rate { get; set; }

        #region [インスタンスメソッド]
        public ItemRate Copy()
        {
            // Shallow copy. Both properties hold immutable values, so the copy is fully
            // independent of the source.
            return (ItemRate)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List的资源对象
        /// </summary>
        public static List<ItemRate> ParseList(List<object> list)
        {
            // Same contract as ItemNum.ParseList. Elements must be dictionaries or null, a null
            // element yields a default ItemRate, and the output has one entry per input element.
            List<ItemRate> res = new List<ItemRate>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemRate o = new ItemRate(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Writes the same two keys the dictionary constructor reads, so this output parses back to
        /// equal values.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"id",Id},
                {"rate",Rate}
            };
        }

        /// <summary>
        /// Maps each entry through ToDict in order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<ItemRate> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion

    }

    /// <summary>
    /// 怪物提示
    /// </summary>
    public class ItemHintMonster
    {
        /// <summary>
        /// Leaves Id, Content and ButtonType at their defaults until set.
        /// </summary>
        public ItemHintMonster()
        {

        }

        /// <summary>
        /// Reads an id, a text content and a button type from a parsed JSON object.
        /// </summary>
        public ItemHintMonster(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                this.Id = JsonParser.GetString(data1, "id");
                this.Content = JsonParser.GetString(data1, "content");
                // The button type arrives as text and is turned into a HintButtonType by
                // JsonParser.ParseEnumDefault.
                this.ButtonType = JsonParser.ParseEnumDefault<HintButtonType>(JsonParser.GetString(data1, "button_type"));
            }
        }

        /// <summary>
        /// 项目ResouceID
        /// </summary>
        public string Id { get; set; }

        public string Content { get; set; }

        public HintButtonType ButtonType { get; set; }

        #region [インスタンスメソッド]
        public ItemHintMonster Copy()
        {
            // Shallow copy. Two strings and an enum value make up the state, so the copy can be
            // changed freely.
            return (ItemHintMonster)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List Hint
        /// </summary>
        public static List<ItemHintMonster> ParseList(List<object> list)
        {
            // One ItemHintMonster per element. Elements must be dictionaries or null, with null
            // producing a default instance.
            List<ItemHintMonster> res = new List<ItemHintMonster>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemHintMonster o = new ItemHintMonster(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// ButtonType is placed in the dictionary as the enum value itself, while the constructor
        /// reads that key as a string. The resulting text depends on whatever serializes this
        /// dictionary.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"id",Id},
                {"content",Content},
                {"button_type",ButtonType}
            };
        }

        /// <summary>
        /// Maps hints through ToDict in input order. The list must not be null.
        /// </summary>
        public static List<object> ToList(List<ItemHintMonster> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion

    }

    public class Item
    {
        /// <summary>
        /// Leaves Id null until assigned.
        /// </summary>
        public Item()
        {

        }

        /// <summary>
        /// Only "id" is read. A null dictionary leaves Id null.
        /// </summary>
        public Item(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                Id = JsonParser.GetString(data1, "id");
            }
        }

        /// <summary>
        /// 项目id
        /// </summary>
        public string Id { get; set; }

        #region [インスタンスメソッド]
        public Item Copy()
        {
            // Shallow copy of a single string property, so the copy is independent.
            return (Item)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List的资源对象
        /// </summary>
        public static List<Item> ParseList(List<object> list)
        {
            // One Item per element. Elements must be dictionaries or null, and null gives an Item
            // with a null Id.
            List<Item> res = new List<Item>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                Item o = new Item(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Writes only "id", the key the constructor reads.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"id",Id}
            };
        }

        /// <summary>
        /// Converts each Item with ToDict, keeping order. The list must not be null.
        /// </summary>
        public static List<object> ToList(List<Item> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion

    }

    /// <summary>
    /// 映像信息
    /// </summary>
    public class ItemImageObj
    {
        /// <summary>
        /// Leaves Id and ImageId null until set.
        /// </summary>
        public ItemImageObj()
        {

        }

        /// <summary>
        /// Reads "id" and "image_id", pairing an object with the image assigned to it.
        /// </summary>
        public ItemImageObj(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                this.Id = JsonParser.GetString(data1, "id");
                this.ImageId = JsonParser.GetString(data1, "image_id");
            }
        }

        /// <summary>
        ///对象ID
        /// </summary>
        public string Id { get; set; }

        public string ImageId { get; set; }

        #region [インスタンスメソッド]
        public ItemImageObj Copy()
        {
            // Shallow copy of two strings, so the copy is independent.
            return (ItemImageObj)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List
        /// </summary>
        public static List<ItemImageObj> ParseList(List<object> list)
        {
            // One ItemImageObj per element. Elements must be dictionaries or null, and null gives
            // an instance with both ids null.
            List<ItemImageObj> res = new List<ItemImageObj>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemImageObj o = new ItemImageObj(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Uses the same two keys as the constructor.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"id",Id},
                {"image_id",ImageId}
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<ItemImageObj> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion

    }

    /// <summary>
    /// 项目信息
    /// </summary>
    public class ItemObj
    {
        /// <summary>
        /// Leaves ObjectId null until set.
        /// </summary>
        public ItemObj()
        {

        }

        /// <summary>
        /// Reads only "object_id". Unlike ItemNum there is no fallback to "id", so a dictionary
        /// carrying only "id" leaves ObjectId with whatever JsonParser.GetString yields for a
        /// missing key.
        /// </summary>
        public ItemObj(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                this.ObjectId = JsonParser.GetString(data1, "object_id");
            }
        }

        /// <summary>
        ///对象ID
        /// </summary>
        public string ObjectId { get; set; }

        #region [インスタンスメソッド]
        public ItemObj Copy()
        {
            // Shallow copy of one string.
            return (ItemObj)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List
        /// </summary>
        public static List<ItemObj> ParseList(List<object> list)
        {
            // One ItemObj per element. Elements must be dictionaries or null.
            List<ItemObj> res = new List<ItemObj>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemObj o = new ItemObj(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Writes back under "object_id", matching the constructor.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"object_id",ObjectId}
            };
        }

        /// <summary>
        /// Maps through ToDict in input order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<ItemObj> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    /// <summary>
    /// 資源型
    /// </summary>
    public class ItemType
    {
        /// <summary>
        /// Leaves Type null until set.
        /// </summary>
        public ItemType()
        {

        }

        /// <summary>
        /// Reads "item_type" and keeps it as raw text. ItemTypeRate and ItemTypeNum parse the same
        /// key into ItemTypeEnum instead.
        /// </summary>
        public ItemType(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                this.Type = JsonParser.GetString(data1, "item_type");
            }
        }

        /// <summary>
        /// 物体类型
        /// </summary>
        public string Type { get; set; }

        #region [インスタンスメソッド]
        public ItemType Copy()
        {
            // Shallow copy of one string.
            return (ItemType)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List
        /// </summary>
        public static List<ItemType> ParseList(List<object> list)
        {
            // One ItemType per element. Elements must be dictionaries or null.
            List<ItemType> res = new List<ItemType>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemType o = new ItemType(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Writes the stored text back under "item_type", unchanged.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                { "item_type",Type }
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<ItemType> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion

    }

    public class ItemTypeRate
    {
        /// <summary>
        /// Leaves Type at default(ItemTypeEnum), whose underlying value is 0, and Rate at 0.
        /// </summary>
        public ItemTypeRate()
        {

        }

        /// <summary>
        /// Pairs an item category with an integer rate.
        /// </summary>
        public ItemTypeRate(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                // "item_type" arrives as text and is mapped to ItemTypeEnum by ParseEnumDefault;
                // "rate" is read as an int.
                Type = JsonParser.ParseEnumDefault<ItemTypeEnum>(JsonParser.GetString(data1, "item_type"));
                this.Rate = JsonParser.GetInt(data1, "rate");
            }
        }

        /// <summary>
        /// 物体类型
        /// </summary>
        public ItemTypeEnum Type { get; set; }
        /// <summary>
        /// 道具比率
        /// </summary>
        public int Rate { get; set; }
        #region [インスタンスメソッド]
        public ItemTypeRate Copy()
        {
            // Shallow copy of an enum and an int, both value types.
            return (ItemTypeRate)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List
        /// </summary>
        public static List<ItemTypeRate> ParseList(List<object> list)
        {
            // One ItemTypeRate per element. Elements must be dictionaries or null.
            List<ItemTypeRate> res = new List<ItemTypeRate>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemTypeRate o = new ItemTypeRate(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Type goes into the dictionary as the enum value, not as the text the constructor reads.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                { "item_type",Type },
                { "rate",Rate }
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<ItemTypeRate> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion

    }

    public class ItemTypeNum
    {
        /// <summary>
        /// This dictionary constructor is the only one, and both setters are private, so values are
        /// fixed from outside once the object exists. A null dictionary leaves ItemType at
        /// default(ItemTypeEnum) and Num at 0.
        /// </summary>
        public ItemTypeNum(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                // Parses the category text with ParseEnumDefault and reads the count from "num".
                ItemType = JsonParser.ParseEnumDefault<ItemTypeEnum>(JsonParser.GetString(data1, "item_type"));
                Num = JsonParser.GetInt(data1, "num");
            }
        }

        /// <summary>
        /// 物体类型
        /// </summary>
        public ItemTypeEnum ItemType { get; private set; }

        /// <summary>
        /// 物品资源的数量
        /// </summary>
        public int Num { get; private set; }

        #region [ItemTypeNum]
        /// <summary>
        /// 解析 List
        /// </summary>
        public static List<ItemTypeNum> ParseList(List<object> list)
        {
            // This ParseList is the way to build whole lists, since there is no parameterless
            // constructor. Elements must be dictionaries or null, with null giving the default
            // values described above.
            List<ItemTypeNum> res = new List<ItemTypeNum>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemTypeNum o = new ItemTypeNum(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Stores ItemType as the enum value under the same key the constructor reads as text.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"item_type",ItemType},
                {"num",Num}
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<ItemTypeNum> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    public class StatusTypeNum
    {
        /// <summary>
        /// Same layout as ItemTypeNum, except that "item_type" is parsed into StatusTypeEnum.
        /// Values cannot be changed from outside after construction.
        /// </summary>
        public StatusTypeNum(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                // Parses with ParseEnumDefault; "num" supplies the count.
                ItemType = JsonParser.ParseEnumDefault<StatusTypeEnum>(JsonParser.GetString(data1, "item_type"));
                Num = JsonParser.GetInt(data1, "num");
            }
        }

        /// <summary>
        /// 物体类型
        /// </summary>
        public StatusTypeEnum ItemType { get; private set; }

        /// <summary>
        /// 物品资源的数量
        /// </summary>
        public int Num { get; private set; }
        #region [StatusTypeNum]
        /// <summary>
        /// 解析 List的资源对象
        /// </summary>
        public static List<StatusTypeNum> ParseList(List<object> list)
        {
            // One StatusTypeNum per element. Elements must be dictionaries or null.
            List<StatusTypeNum> res = new List<StatusTypeNum>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                StatusTypeNum o = new StatusTypeNum(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Writes the enum value itself under "item_type".
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"item_type",ItemType},
                {"num",Num}
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<StatusTypeNum> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    public class NotifyResource
    {
        /// <summary>
        /// Reads "item_type" as a GuildMessageTypeEnum together with an "id". Like ItemTypeNum, it
        /// can only be built from a dictionary and its setters are private.
        /// </summary>
        public NotifyResource(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                ItemType = JsonParser.ParseEnumDefault<GuildMessageTypeEnum>(JsonParser.GetString(data1, "item_type"));
                Id = JsonParser.GetString(data1, "id");
            }
        }

        /// <summary>
        /// 物体类型
        /// </summary>
        public GuildMessageTypeEnum ItemType { get; private set; }

        /// <summary>
        /// 物体资源ID
        /// </summary>
        public string Id { get; private set; }
        #region [NotifyResource]
        /// <summary>
        /// 解析 List的资源对象
        /// </summary>
        public static List<NotifyResource> ParseList(List<object> list)
        {
            // One NotifyResource per element. Elements must be dictionaries or null, and null
            // gives default values.
            List<NotifyResource> res = new List<NotifyResource>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                NotifyResource o = new NotifyResource(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Writes the enum value and the id under the keys the constructor reads.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"item_type",ItemType},
                {"id",Id}
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<NotifyResource> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    /// <summary>
    /// 优先资源对象
    /// </summary>
    public class ItemPriority
    {
        /// <summary>
        /// Leaves Id null and Priority 0 until set.
        /// </summary>
        public ItemPriority()
        {

        }

        /// <summary>
        /// Reads "id" and an integer "priority". A null dictionary keeps the defaults.
        /// </summary>
        public ItemPriority(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                this.Id = JsonParser.GetString(data1, "id");
                this.Priority = JsonParser.GetInt(data1, "priority");
            }
        }

        /// <summary>
        /// 项目id
        /// </summary>
        public string Id { get; set; }


        /// <summary>
        /// 物品优先
        /// </summary>
        public int Priority { get; set; }

        #region [インスタンスメソッド]
        public ItemPriority Copy()
        {
            // Shallow copy of a string and an int.
            return (ItemPriority)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List的资源对象
        /// </summary>
        public static List<ItemPriority> ParseList(List<object> list)
        {
            // One ItemPriority per element, in input order. Elements must be dictionaries or null.
            List<ItemPriority> res = new List<ItemPriority>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemPriority o = new ItemPriority(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Uses the same keys as the constructor, so output parses back to equal values.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"id",Id},
                {"priority",Priority}
            };
        }

        /// <summary>
        /// Maps through ToDict. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<ItemPriority> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion

    }

    /// <summary>
    /// 资源对象，Id是资源ID，而且还有一个数量
    /// </summary>
    public class ObjNum
    {
        /// <summary>
        /// The backing fields use ObscuredString and ObscuredInt from the CodeStage.AntiCheat
        /// library. The Id and Num properties convert to and from plain string and int through that
        /// library's implicit conversions, so callers only ever handle ordinary types.
        /// </summary>
        CodeStage.AntiCheat.ObscuredTypes.ObscuredString _id;

        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _num;
        /// <summary>
        /// Leaves both backing fields at their defaults until Id and Num are assigned.
        /// </summary>
        public ObjNum()
        {

        }

        /// <summary>
        /// The parameter names shadow the backing fields, so these assignments go through the Id
        /// and Num properties and not straight into _id and _num.
        /// </summary>
        public ObjNum(string _id, int _num)
        {
            Id = _id;
            Num = _num;
        }

        /// <summary>
        /// Applies the same key rule as ItemNum: "object_id" is used when present, otherwise "id",
        /// and "num" gives the count.
        /// </summary>
        public ObjNum(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                if (data1.ContainsKey("object_id"))
                {
                    this.Id = JsonParser.GetString(data1, "object_id");
                }
                else
                {
                    this.Id = JsonParser.GetString(data1, "id");
                }
                this.Num = JsonParser.GetInt(data1, "num");
            }
        }

        /// <summary>
        /// 物体资源ID
        /// </summary>
        public string Id
        {
            // Each read converts the stored obscured value back into a plain string.
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// 物品资源的数量
        /// </summary>
        public int Num
        {
            // Each read converts the stored obscured value back into a plain int.
            get { return _num; }
            set { _num = value; }
        }

        #region [インスタンスメソッド]
        public ObjNum Copy()
        {
            // Shallow copy of the two backing fields. Assigning Id or Num on the copy replaces
            // only the copy's own field and leaves the source unchanged.
            return (ObjNum)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List的资源对象
        /// </summary>
        public static List<ObjNum> ParseList(List<object> list)
        {
            // One ObjNum per element. Elements must be dictionaries or null, and null gives an
            // instance with default values.
            List<ObjNum> res = new List<ObjNum>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ObjNum o = new ObjNum(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Writes the id under "object_id", the reverse of ItemNum.ToDict. Both constructors accept
        /// either key.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"object_id",Id},
                {"num",Num}
            };
        }

        public static List<object> ToList(List<ObjNum> list)
        {
            List<object> res = new List<object>();
            // A null list gives an empty result instead of an exception. Only some of the other
            // ToList methods here do the same.
            if (list == null)
            {
                return res;
            }
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    /// <summary>
    /// 奖励资源对象
    /// </summary>
    public class Reward
    {
        /// <summary>
        /// Leaves every field at its default so object initializers can fill in just the fields a
        /// given reward type uses.
        /// </summary>
        public Reward()
        {

        }
        /// <summary>
        /// Reads all nine keys whatever the reward type, so fields that belong to other types
        /// simply take whatever the dictionary holds for them.
        /// </summary>
        public Reward(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                // "reward_type" arrives as text and is mapped to RewardTypeEnum with
                // ParseEnumDefault.
                RewardType = JsonParser.ParseEnumDefault<RewardTypeEnum>(JsonParser.GetString(data1, "reward_type"));
                Num = JsonParser.GetInt(data1, "num");

                Rate = JsonParser.GetInt(data1, "rate");
                Target = JsonParser.GetInt(data1, "target");
                OverLimit = JsonParser.GetInt(data1, "overlimit");

                MonsterId = JsonParser.GetString(data1, "monster_id");
                JewelId = JsonParser.GetString(data1, "jewel_id");
                MaterialId = JsonParser.GetString(data1, "material_id");
                TicketId = JsonParser.GetString(data1, "ticket_id");
            }
        }

        /// <summary>
        /// 奖励类型(RewardTypeEnum)
        /// </summary>
        public RewardTypeEnum RewardType { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// 突破等级
        /// </summary>
        public int OverLimit { get; set; }

        /// <summary>
        /// 怪物类型奖励的怪物ID
        /// </summary>
        public string MonsterId { get; set; }

        /// <summary>
        /// 宝石类型奖励的宝石ID
        /// </summary>
        public string JewelId { get; set; }
        /// <summary>
        /// 材料类型的奖励条件材料ID
        /// </summary>
        public string MaterialId { get; set; }
        /// <summary>
        /// 票证奖励类型奖励条件票ID
        /// </summary>
        public string TicketId { get; set; }

        /// <summary>
        /// 成就奖励类型成就值
        /// </summary>
        public int Target { get; set; }

        /// <summary>
        /// 业绩奖励类型的达成率
        /// </summary>
        public int Rate { get; set; }

        /// <summary>
        /// 解析List
        /// </summary>
        /// <param name="list">列表</param>
        public static List<Reward> ParseList(List<object> list)
        {
            // One Reward per element, in input order. Elements must be dictionaries or null.
            List<Reward> res = new List<Reward>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                Reward o = new Reward(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Shallow copy. All fields are strings, ints or an enum, so the copy can be changed
        /// independently.
        /// </summary>
        public Reward Copy()
        {
            return (Reward)MemberwiseClone();
        }

        /// <summary>
        /// Expands one MasterGameReward row, found by rewardId through CRUDFactory, into separate
        /// Reward entries. An id with no row gives an empty list. Currencies come first in a fixed
        /// order and only when positive, followed by one entry per item in the monster, material,
        /// ticket and jewel lists. Example: Gold 100, Diamond 0 and a MonsterList holding one
        /// ItemNum("m1", 2) give [GOLD 100, MONSTER m1 2].
        /// </summary>
        public static List<Reward> ConvertFromMasterReward(string rewardId)
        {
            List<Reward> res = new List<Reward>();

            MasterGameReward masterReward = CRUDFactory.GetCRUDByModel<MasterGameReward>().FindById(rewardId);
            if (masterReward != null)
            {
                //Gold
                if (masterReward.Gold > 0)
                {
                    // Thanks to the check above, zero and negative amounts never become entries. A
                    // currency entry sets only RewardType and Num.
                    res.Add(new Reward() { RewardType = RewardTypeEnum.GOLD, Num = masterReward.Gold });
                }
                //Diamond
                if (masterReward.Diamond > 0)
                {
                    res.Add(new Reward() { RewardType = RewardTypeEnum.DIAMOND, Num = masterReward.Diamond });
                }
                //Friend point
                if (masterReward.FriendPoint > 0)
                {
                    res.Add(new Reward() { RewardType = RewardTypeEnum.FRIEND_POINT, Num = masterReward.FriendPoint });
                }
                //Rare medal
                if (masterReward.RareMedal > 0)
                {
                    res.Add(new Reward() { RewardType = RewardTypeEnum.RARE_MEDAL, Num = masterReward.RareMedal });
                }
                //Wai wai point
                if (masterReward.EvraRioPoint > 0)
                {
                    // EvraRioPoint is reported under RewardTypeEnum.WAI_WAI_POINT.
                    res.Add(new Reward() { RewardType = RewardTypeEnum.WAI_WAI_POINT, Num = masterReward.EvraRioPoint });
                }

                // Item rewards are appended after the currencies in this order: monster, material,
                // ticket, jewel. None of these lists may be null, because AddRewardFromList
                // iterates them directly.
                AddRewardFromList(RewardTypeEnum.MONSTER, masterReward.MonsterList, res);
                AddRewardFromList(RewardTypeEnum.MATERIAL, masterReward.MaterialList, res);
                AddRewardFromList(RewardTypeEnum.TICKET, masterReward.QuestTicketList, res);
                AddRewardFromList(RewardTypeEnum.JEWEL, masterReward.JewelList, res);
            }

            return res;
        }
        /// <summary>
        /// 将List的奖励添加到RewardType相应的奖励对象中
        /// </summary>
        /// <param name="rewardType">奖励物的类型</param>
        /// <param name="lstReward">物品奖励列表</param>
        /// <param name="res">奖励列表</param>
        private static void AddRewardFromList(RewardTypeEnum rewardType, List<ItemNum> lstReward, List<Reward> res)
        {
            // The switch sits inside the loop, so a rewardType outside the four handled cases
            // still walks the list but adds nothing.
            foreach (var item in lstReward)
            {
                switch (rewardType)
                {
                    case RewardTypeEnum.MONSTER:
                        // Each case copies ItemNum.Id into the id field of that reward type and
                        // leaves the other id fields null. These match the keys the dictionary
                        // constructor reads for that type.
                        res.Add(new Reward() { RewardType = rewardType, MonsterId = item.Id, Num = item.Num });
                        break;

                    case RewardTypeEnum.JEWEL:
                        res.Add(new Reward() { RewardType = rewardType, JewelId = item.Id, Num = item.Num });
                        break;

                    case RewardTypeEnum.TICKET:
                        res.Add(new Reward() { RewardType = rewardType, TicketId = item.Id, Num = item.Num });
                        break;

                    case RewardTypeEnum.MATERIAL:
                        res.Add(new Reward() { RewardType = rewardType, MaterialId = item.Id, Num = item.Num });
                        break;
                }
            }
        }
        /// <summary>
        /// Writes all nine fields regardless of RewardType, so fields a type does not use come out
        /// at their defaults. RewardType is stored as the enum value, while the constructor reads
        /// that key as text.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                { "reward_type",RewardType},
                { "num",Num},
                { "rate",Rate},
                { "target",Target},
                { "overlimit",OverLimit},
                { "monster_id",MonsterId},
                { "jewel_id",JewelId},
                { "material_id",MaterialId},
                { "ticket_id",TicketId}
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<Reward> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
    }

    /// <summary>
    /// 期间信息
    /// </summary>
    public class ItemDateTime
    {
        /// <summary>
        /// Leaves both dates at 0 and AreaInfo null.
        /// </summary>
        public ItemDateTime()
        {

        }

        /// <summary>
        /// Converts the "start_date" and "end_date" text into the seconds values described on
        /// StartDate and EndDate, using TimeHelper.StringToUnixTime.
        /// </summary>
        public ItemDateTime(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                string sDate = JsonParser.GetString(data1, "start_date");
                string eDate = JsonParser.GetString(data1, "end_date");

                // Either both strings are converted or neither is. A period with only one end
                // present keeps 0 for both, and ParseList then drops it.
                if (!string.IsNullOrEmpty(sDate) && !string.IsNullOrEmpty(eDate))
                {
                    // Both ends use the same pattern, so start and end must be written in one
                    // format.
                    this.StartDate = TimeHelper.StringToUnixTime(sDate, "yyyy/MM/dd H:mm:ss");
                    this.EndDate = TimeHelper.StringToUnixTime(eDate, "yyyy/MM/dd H:mm:ss");
                }
            }
        }

        /// <summary>
        /// 从日期开始(单位：秒)
        /// </summary>
        public long StartDate { get; set; }
        /// <summary>
        /// 截止日期(单位：秒)
        /// </summary>
        public long EndDate { get; set; }

        /// <summary>
        /// 区域信息
        /// </summary>
        public MasterArea AreaInfo { get; set; }
        #region [インスタンスメソッド]
        /// <summary>
        /// Shallow copy. AreaInfo is a reference, so the copy and the source share the same
        /// MasterArea object.
        /// </summary>
        public ItemDateTime Copy()
        {
            return (ItemDateTime)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]

        /// <summary>
        /// 解析List，只保留有开始和结束日期的条目
        /// </summary>
        /// <param name="list">列表</param>
        public static List<ItemDateTime> ParseList(List<object> list)
        {
            // The output can be shorter than the input. Entries whose dates were missing, empty or
            // converted to a non-positive value are skipped, and so are null elements, which leave
            // both dates at 0.
            List<ItemDateTime> res = new List<ItemDateTime>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemDateTime o = new ItemDateTime(d);
                // 只有开始和结束日期都有效时才添加.
                if (o.StartDate > 0 && o.EndDate > 0)
                {
                    res.Add(o);
                }
            }
            return res;
        }

        /// <summary>
        /// Writes the numeric seconds, not the formatted text the constructor reads, and leaves
        /// AreaInfo out.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"start_date",StartDate},
                {"end_date",EndDate}
            };
        }

        /// <summary>
        /// Maps each period through ToDict in order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<ItemDateTime> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    public class TutorialResourceEmbedded
    {
        /// <summary>
        /// Leaves ResourceId and Description null until set.
        /// </summary>
        public TutorialResourceEmbedded()
        {

        }

        /// <summary>
        /// This class uses the camel-case key "resourceId", unlike the snake_case keys of the other
        /// types here, alongside "description".
        /// </summary>
        public TutorialResourceEmbedded(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                ResourceId = JsonParser.GetString(data1, "resourceId");
                Description = JsonParser.GetString(data1, "description");
            }
        }

        /// <summary>
        /// 资源ID
        /// </summary>
        public string ResourceId { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        #region [インスタンスメソッド]
        public TutorialResourceEmbedded Copy()
        {
            // Shallow copy of two strings.
            return (TutorialResourceEmbedded)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]

        /// <summary>
        /// 解析List
        /// </summary>
        /// <param name="list">列表</param>
        public static List<TutorialResourceEmbedded> ParseList(List<object> list)
        {
            // One TutorialResourceEmbedded per element, with no filtering. Elements must be
            // dictionaries or null.
            List<TutorialResourceEmbedded> res = new List<TutorialResourceEmbedded>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                TutorialResourceEmbedded o = new TutorialResourceEmbedded(d);

                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Uses the same camel-case key as the constructor, so output parses back unchanged.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"resourceId",ResourceId},
                {"description",Description}
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<TutorialResourceEmbedded> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    public class MonsterObj
    {
        /// <summary>
        /// Leaves CountUsedSkillList null, so it must be assigned before ToDict, which passes it to
        /// ItemNum.ToList and iterates it.
        /// </summary>
        public MonsterObj()
        {

        }
        /// <summary>
        /// Takes a snapshot of a UserMonster's identity, level, overlimit, rebirth count and effort
        /// values. RarityType comes from userMonster.MasterMonster, so that must be set. Position
        /// and TotalDie are not filled here.
        /// </summary>
        public MonsterObj(string ownerId, UserMonster userMonster)
        {
            this.UserMonsterId = userMonster.Id;
            this.OwnerId = ownerId;

            this.MasterMonsterId = userMonster.MonsterId;
            this.MonsterName = userMonster.MonsterName;
            this.Level = userMonster.Level;
            this.AttributeType = userMonster.AttributeType;
            this.RarityType = userMonster.MasterMonster.RarityType;
            this.Overlimit = userMonster.OverLimitLevel;
            this.ItemId = userMonster.ItemId;
            this.RebirthTime = userMonster.RebirthTime;
            this.EffortHp = userMonster.EffortHp;
            this.EffortDef = userMonster.EffortDef;
            this.EffortSpd = userMonster.EffortSpeed;
            this.EffortAtk = userMonster.EffortAtk;

            // Starts the skill usage list empty so counts can be added and ToDict can run
            // immediately.
            this.CountUsedSkillList = new List<ItemNum>();
        }

        //用户怪物ID
        public string UserMonsterId { get; set; }

        //所有者ID
        public string OwnerId { get; set; }

        //主怪物ID
        public string MasterMonsterId { get; set; }

        //怪物名称
        public string MonsterName { get; set; }

        //等级
        public int Level { get; set; }

        //突破等级
        public int Overlimit { get; set; }

        //道具ID
        public string ItemId { get; set; }

        //转生次数
        public int RebirthTime { get; set; }

        //HP努力值
        public int EffortHp { get; set; }

        //防御努力值
        public int EffortDef { get; set; }

        //速度努力值
        public int EffortSpd { get; set; }

        //攻击努力值
        public int EffortAtk { get; set; }

        //属性
        public AttributeTypeEnum AttributeType { get; set; }

        //稀有度
        public RarityTypeEnum RarityType { get; set; }

        //队伍中的位置
        public string Position { get; set; }

        /// <summary>
        /// 技能使用次数列表
        /// ItemNum.Id: 技能ID
        /// ItemNum.Num: 使用次数
        /// </summary>       
        public List<ItemNum> CountUsedSkillList { get; set; }

        /// <summary>
        /// 阵亡次数
        /// </summary>
        public int TotalDie { get; set; }

        /// <summary>
        /// Writes a flat dictionary for one monster, with the skill list nested as {"id","num"}
        /// dictionaries from ItemNum.ToList. AttributeType is left out and RarityType goes under
        /// "rarity". No constructor here reads this dictionary back.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"user_monster_id",UserMonsterId},
                {"owner_id",OwnerId},
                {"master_monster_id",MasterMonsterId},
                {"monster_name",MonsterName},
                {"level",Level},
                {"overlimit",Overlimit},
                {"item_id",ItemId},
                {"rebirth_time",RebirthTime},
                {"effort_hp",EffortHp},
                {"effort_def",EffortDef},
                {"effort_spd",EffortSpd},
                {"effort_atk",EffortAtk},
                {"position",Position},
                {"rarity",RarityType},
                {"count_used_skill_list", ItemNum.ToList(CountUsedSkillList)},
                {"total_die", TotalDie}
            };
        }

        /// <summary>
        /// Preserves order. A null list, or an entry whose CountUsedSkillList is null, is not
        /// accepted.
        /// </summary>
        public static List<object> ToList(List<MonsterObj> list)
        {
            List<object> res = new List<object>();
            foreach (MonsterObj item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
    }

    public class InitMonsterResource
    {
        /// <summary>
        /// Leaves all three strings null until set.
        /// </summary>
        public InitMonsterResource()
        {

        }

        /// <summary>
        /// Fills the three fields directly, with no dictionary lookup.
        /// </summary>
        public InitMonsterResource(string monsterId, string imageId, string title)
        {
            MonsterId = monsterId;
            ImageId = imageId;
            Title = title;
        }

        /// <summary>
        /// Reads "monster_id", "image_id" and "title". A null dictionary keeps the defaults.
        /// </summary>
        public InitMonsterResource(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                this.MonsterId = JsonParser.GetString(data1, "monster_id");
                this.ImageId = JsonParser.GetString(data1, "image_id");
                this.Title = JsonParser.GetString(data1, "title");
            }
        }

        /// <summary>
        /// ID
        /// </summary>
        public string MonsterId { get; set; }

        /// <summary>
        /// 映像ID
        /// </summary>
        public string ImageId { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        #region [インスタンスメソッド]
        public InitMonsterResource Copy()
        {
            // Shallow copy of three strings.
            return (InitMonsterResource)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List
        /// </summary>
        public static List<InitMonsterResource> ParseList(List<object> list)
        {
            // One InitMonsterResource per element. Elements must be dictionaries or null.
            List<InitMonsterResource> res = new List<InitMonsterResource>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                InitMonsterResource o = new InitMonsterResource(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Uses the same three keys as the constructor.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"monster_id",MonsterId},
                {"image_id",ImageId},
                {"title",Title},
            };
        }

        public static List<object> ToList(List<InitMonsterResource> list)
        {
            List<object> res = new List<object>();
            // A null list returns an empty result rather than throwing.
            if (list == null)
            {
                return res;
            }

            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    /// <summary>
    /// 道具率配置
    /// 范围(from-to)->奖励id
    /// </summary>
    public class RewardRange
    {

        /// <summary>
        /// 初始化RewardRange
        /// </summary>
        public RewardRange()
        {

        }

        /// <summary>
        /// 从Dictionary生成RewardRange
        /// </summary>
        public RewardRange(Dictionary<string, object> data1)
        {
            // Reads the reward id and the two integer bounds. Nothing here enforces any order
            // between From and To.
            if (data1 != null)
            {
                this.RewardId = JsonParser.GetString(data1, "reward_id");
                this.From = JsonParser.GetInt(data1, "from");
                this.To = JsonParser.GetInt(data1, "to");
            }
        }

        /// <summary>
        /// 奖励ID
        /// </summary>
        public string RewardId { get; set; }

        /// <summary>
        /// 从
        /// </summary>
        public int From { get; set; }

        /// <summary>
        /// 至
        /// </summary>
        public int To { get; set; }

        #region [インスタンスメソッド]
        /// <summary>
        /// 复制RewardRange对象
        /// </summary>
        public RewardRange Copy()
        {
            // Shallow copy of a string and two ints.
            return (RewardRange)MemberwiseClone();
        }
        #endregion

        #region [静的メソッド]
        /// <summary>
        /// 解析RewardRange列表
        /// </summary>
        public static List<RewardRange> ParseList(List<object> list)
        {
            // One RewardRange per element, in input order. Elements must be dictionaries or null.
            List<RewardRange> res = new List<RewardRange>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                RewardRange o = new RewardRange(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// 转换为Dictionary
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            // Writes the same keys the constructor reads.
            return new Dictionary<string, object>()
            {
                {"reward_id",RewardId},
                {"from",From},
                {"to",To},
            };
        }

        /// <summary>
        /// 转换RewardRange列表
        /// </summary>
        public static List<object> ToList(List<RewardRange> list)
        {
            List<object> res = new List<object>();
            // A null list returns an empty result rather than throwing.
            if (list == null)
            {
                return res;
            }
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    /// <summary>
    /// 比赛场地结束奖赏机种类和范围配置
    /// </summary>
    public class ArenaClassReward
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ArenaClassReward()
        {

        }

        /// <summary>
        /// 从Dictionary生成ArenaClassReward
        /// </summary>
        public ArenaClassReward(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                IconId = JsonParser.GetString(data1, "icon_id");
                // Passes ArenaClassType.NONE as an explicit fallback to JsonParser.ParseEnum,
                // where the other types here call ParseEnumDefault.
                ClassType = JsonParser.ParseEnum<ArenaClassType>(JsonParser.GetString(data1, "class_type"), ArenaClassType.NONE);
                FromRank = JsonParser.GetInt(data1, "from_rank");
                ToRank = JsonParser.GetInt(data1, "to_rank");
            }
        }

        /// <summary>
        /// 类型
        /// </summary>
        public ArenaClassType ClassType { get; set; }

        /// <summary>
        /// 图标的ID
        /// </summary>
        public string IconId { get; set; }

        /// <summary>
        /// 从
        /// </summary>
        public int FromRank { get; set; }

        /// <summary>
        /// 至
        /// </summary>
        public int ToRank { get; set; }

        #region [インスタンスメソッド]
        public ArenaClassReward Copy()
        {
            // Shallow copy of a string, an enum and two ints.
            return (ArenaClassReward)MemberwiseClone();
        }
        #endregion

        #region [静的メソッド]
        /// <summary>
        /// 解析List
        /// </summary>
        public static List<ArenaClassReward> ParseList(List<object> list)
        {
            // One ArenaClassReward per element. Elements must be dictionaries or null.
            List<ArenaClassReward> res = new List<ArenaClassReward>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ArenaClassReward o = new ArenaClassReward(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// 转换为Dictionary
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            // ClassType goes in as the enum value, while the constructor reads that key as text.
            return new Dictionary<string, object>()
            {
                {"icon_id",IconId},
                {"class_type",ClassType},
                {"from_rank",FromRank},
                {"to_rank",ToRank},
            };
        }

        /// <summary>
        /// 转换List
        /// </summary>
        public static List<object> ToList(List<ArenaClassReward> list)
        {
            List<object> res = new List<object>();
            // A null list returns an empty result rather than throwing.
            if (list == null)
            {
                return res;
            }
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    public class MonsterReceiveDay
    {
        /// <summary>
        /// Leaves both monster types at default(MonsterTypeEnum) and all counts at 0.
        /// </summary>
        public MonsterReceiveDay()
        {

        }

        /// <summary>
        /// Reads two reward monster types, each with its own quantity, plus a day number. Both
        /// types are parsed from text with ParseEnumDefault.
        /// </summary>
        public MonsterReceiveDay(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                MonsterFirst = JsonParser.ParseEnumDefault<MonsterTypeEnum>(JsonParser.GetString(data1, "monster_reward_first"));
                MonsterSecond = JsonParser.ParseEnumDefault<MonsterTypeEnum>(JsonParser.GetString(data1, "monster_reward_second"));
                MonsterFirstQuantity = JsonParser.GetInt(data1, "monster_first_quantity");
                MonsterSecondQuantity = JsonParser.GetInt(data1, "monster_second_quantity");
                Day = JsonParser.GetInt(data1, "day");
            }
        }

        /// <summary>
        /// 第一个奖励怪物类型
        /// </summary>
        public MonsterTypeEnum MonsterFirst { get; set; }
        /// <summary>
        /// 第二个奖励怪物类型
        /// </summary>
        public MonsterTypeEnum MonsterSecond { get; set; }

        /// <summary>
        /// Count that goes with MonsterFirst, read from "monster_first_quantity".
        /// </summary>
        public int MonsterFirstQuantity { get; set; }

        /// <summary>
        /// Count that goes with MonsterSecond, read from "monster_second_quantity".
        /// </summary>
        public int MonsterSecondQuantity { get; set; }

        public int Day { get; set; }

        #region [インスタンスメソッド]
        public MonsterReceiveDay Copy()
        {
            // Shallow copy. Every field is a value type, so the copy is independent.
            return (MonsterReceiveDay)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List
        /// </summary>
        public static List<MonsterReceiveDay> ParseList(List<object> list)
        {
            // One MonsterReceiveDay per element, in input order. Elements must be dictionaries or
            // null.
            List<MonsterReceiveDay> res = new List<MonsterReceiveDay>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                MonsterReceiveDay o = new MonsterReceiveDay(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Writes the enum values themselves under the keys the constructor reads as text.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"monster_reward_first",MonsterFirst},
                {"monster_reward_second",MonsterSecond},            
                {"monster_first_quantity",MonsterFirstQuantity},
                {"monster_second_quantity",MonsterSecondQuantity},
                {"day",Day},
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<MonsterReceiveDay> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    /// <summary>
    /// 带内容和优先级的物品数据
    /// </summary>
    public class ItemContentPriority
    {
        /// <summary>
        /// Leaves Id and Content null and Priority 0.
        /// </summary>
        public ItemContentPriority()
        {

        }

        /// <summary>
        /// Reads "id", "content" and an integer "priority". A null dictionary keeps the defaults.
        /// </summary>
        public ItemContentPriority(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                this.Id = JsonParser.GetString(data1, "id");
                this.Content = JsonParser.GetString(data1, "content");
                this.Priority = JsonParser.GetInt(data1, "priority");
            }
        }

        public string Id { get; set; }
        public string Content { get; set; }

        public int Priority { get; set; }

        #region [インスタンスメソッド]
        public ItemContentPriority Copy()
        {
            // Shallow copy of two strings and an int.
            return (ItemContentPriority)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析ItemContentPriority列表
        /// </summary>
        public static List<ItemContentPriority> ParseList(List<object> list)
        {
            // One ItemContentPriority per element, with no sorting by Priority. Elements must be
            // dictionaries or null.
            List<ItemContentPriority> res = new List<ItemContentPriority>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemContentPriority o = new ItemContentPriority(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// 转换为Dictionary
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            // Uses the same three keys as the constructor.
            return new Dictionary<string, object>()
            {
                {"id",Id},
                {"content",Content},
                {"priority",Priority},
            };
        }

        /// <summary>
        /// 转换ItemContentPriority列表
        /// </summary>
        public static List<object> ToList(List<ItemContentPriority> list)
        {
            // Preserves order. A null list is not accepted.
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    public class ItemTypeId
    {
        /// <summary>
        /// Parses "item_type" into MissionStatusTypeEnum and reads "id". Like ItemTypeNum, it has
        /// only this constructor and private setters.
        /// </summary>
        public ItemTypeId(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                ItemType = JsonParser.ParseEnumDefault<MissionStatusTypeEnum>(JsonParser.GetString(data1, "item_type"));
                Id = JsonParser.GetString(data1, "id");
            }
        }

        /// <summary>
        /// 物体类型
        /// </summary>
        public MissionStatusTypeEnum ItemType { get; private set; }

        /// <summary>
        /// 物体资源ID
        /// </summary>
        public string Id { get; private set; }

        #region [ItemTypeId]
        /// <summary>
        /// 解析 List的资源对象
        /// </summary>
        public static List<ItemTypeId> ParseList(List<object> list)
        {
            // One ItemTypeId per element. Elements must be dictionaries or null.
            List<ItemTypeId> res = new List<ItemTypeId>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemTypeId o = new ItemTypeId(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Stores ItemType as the enum value under "item_type".
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"item_type",ItemType},
                {"id",Id},
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<ItemTypeId> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    public class ItemList
    {
        /// <summary>
        /// Starts with an empty id list so callers can add to ListIdData straight away; Id stays
        /// null.
        /// </summary>
        public ItemList()
        {
            this.ListIdData = new List<string>();
        }

        /// <summary>
        /// With a null dictionary nothing is assigned, so ListIdData stays null, unlike after the
        /// parameterless constructor.
        /// </summary>
        public ItemList(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                this.Id = JsonParser.GetString(data1, "id");
                // The id list comes from JsonParser.GetListString on "list_id".
                this.ListIdData = JsonParser.GetListString(data1, "list_id");
            }
        }

        public string Id { get; set; }
        public List<string> ListIdData { get; set; }

        #region [ItemList]
        /// <summary>
        /// 解析ItemList列表
        /// </summary>
        public static List<ItemList> ParseList(List<object> list)
        {
            // One ItemList per element. Elements must be dictionaries or null.
            List<ItemList> res = new List<ItemList>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemList o = new ItemList(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Puts the ListIdData list itself into the dictionary, not a copy, so changes made through
        /// either one show in the other.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"list_id",ListIdData},
                {"id",Id}
            };
        }

        /// <summary>
        /// Named ToListDict rather than ToList. HeroesChallengeResetData.ToDict calls it to nest
        /// its join lists, and the list must not be null.
        /// </summary>
        public static List<object> ToListDict(List<ItemList> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    public class ItemTime
    {
        /// <summary>
        /// Leaves Id null and Time 0.
        /// </summary>
        public ItemTime()
        {

        }

        /// <summary>
        /// Reads "id" and a long "time" through JsonParser.GetLong. A null dictionary keeps the
        /// defaults.
        /// </summary>
        public ItemTime(Dictionary<string, object> data)
        {
            if (data != null)
            {
                this.Id = JsonParser.GetString(data, "id");
                this.Time = JsonParser.GetLong(data, "time");
            }
        }
        public string Id { get; set; }
        public long Time { get; set; }

        #region [インスタンスメソッド]
        public ItemTime Copy()
        {
            // Shallow copy of a string and a long.
            return (ItemTime)MemberwiseClone();
        }
        #endregion
        #region [静的メソッド]
        /// <summary>
        /// 解析 List的资源对象
        /// </summary>
        public static List<ItemTime> ParseList(List<object> list)
        {
            // One ItemTime per element, in input order. Elements must be dictionaries or null.
            List<ItemTime> res = new List<ItemTime>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                ItemTime o = new ItemTime(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Writes the same keys the constructor reads.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"id",Id},
                {"time",Time},
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<ItemTime> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }

    public class HeroesChallengeResetData
    {
        /// <summary>
        /// Sets every field to an empty or zero value, so ToDict can run on a fresh instance
        /// without meeting a null ListJoin.
        /// </summary>
        public HeroesChallengeResetData()
        {
            AreaId = string.Empty;
            ResetDate = 0;
            ListJoin = new List<ItemList>();
            TotalPlay = 0;
        }

        /// <summary>
        /// Reads the area id, the reset time as a long, the total play count, and the join lists.
        /// </summary>
        public HeroesChallengeResetData(Dictionary<string, object> data1)
        {
            if (data1 != null)
            {
                this.AreaId = JsonParser.GetString(data1, "area_id");
                this.ResetDate = JsonParser.GetLong(data1, "reset_date");
                // Each dictionary in the "list_join" array from JsonParser.GetListDict becomes one
                // ItemList through ItemList.ParseList.
                this.ListJoin = ItemList.ParseList(JsonParser.GetListDict(data1, "list_join"));
                this.TotalPlay = JsonParser.GetInt(data1, "total_play");
            }
        }
        /// <summary>
        /// 区域Id
        /// </summary>
        public string AreaId { get; set; }
        /// <summary>
        /// 重置时间
        /// </summary>
        public long ResetDate { get; set; }
        /// <summary>
        /// 加入的列表
        /// </summary>
        public List<ItemList> ListJoin { get; set; }
        /// <summary>
        /// 总游戏次数
        /// </summary>
        public int TotalPlay { get; set; }

        #region [静的メソッド]
        /// <summary>
        /// 解析 List的资源对象
        /// </summary>
        public static List<HeroesChallengeResetData> ParseList(List<object> list)
        {
            // One HeroesChallengeResetData per element. Elements must be dictionaries or null, and
            // a null element leaves ListJoin null.
            List<HeroesChallengeResetData> res = new List<HeroesChallengeResetData>();

            foreach (var item in list)
            {
                Dictionary<string, object> d = (Dictionary<string, object>)item;
                HeroesChallengeResetData o = new HeroesChallengeResetData(d);
                res.Add(o);
            }
            return res;
        }

        /// <summary>
        /// Nests ListJoin through ItemList.ToListDict, the counterpart of the ItemList.ParseList
        /// call in the constructor. ListJoin must not be null at this point.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            return new Dictionary<string, object>()
            {
                {"area_id",AreaId},
                {"reset_date",ResetDate},
                {"list_join",ItemList.ToListDict(ListJoin)},
                {"total_play",TotalPlay}
            };
        }

        /// <summary>
        /// Preserves order. A null list is not accepted.
        /// </summary>
        public static List<object> ToList(List<HeroesChallengeResetData> list)
        {
            List<object> res = new List<object>();
            foreach (var item in list)
            {
                res.Add(item.ToDict());
            }
            return res;
        }
        #endregion
    }
    #endregion
}
