// Stand-in for Google Analytics for Unity (ItemHitBuilder, global namespace): an e-commerce item hit.
using System.Collections.Generic;

/// <summary>
/// Each setter stores its value unchecked and returns this builder, and Values reports all seven
/// fields, with unset strings as empty and price and quantity as 0.
/// </summary>
public class ItemHitBuilder : HitBuilder<ItemHitBuilder>
{
    private string _transactionId = "";
    private string _name = "";
    private string _sku = "";
    private string _category = "";
    private double _price;
    private long _quantity;
    private string _currencyCode = "";

    public ItemHitBuilder SetTransactionID(string transactionId)
    {
        _transactionId = transactionId;
        return this;
    }

    public ItemHitBuilder SetName(string name)
    {
        _name = name;
        return this;
    }

    public ItemHitBuilder SetSKU(string sku)
    {
        _sku = sku;
        return this;
    }

    public ItemHitBuilder SetCategory(string category)
    {
        _category = category;
        return this;
    }

    public ItemHitBuilder SetPrice(double price)
    {
        _price = price;
        return this;
    }

    public ItemHitBuilder SetQuantity(long quantity)
    {
        _quantity = quantity;
        return this;
    }

    public ItemHitBuilder SetCurrencyCode(string currencyCode)
    {
        _currencyCode = currencyCode;
        return this;
    }

    internal override IDictionary<string, object> Values()
    {
        return new Dictionary<string, object>
        {
            { "transactionId", _transactionId },
            { "name", _name },
            { "sku", _sku },
            { "category", _category },
            { "price", _price },
            { "quantity", _quantity },
            { "currencyCode", _currencyCode },
        };
    }
}
