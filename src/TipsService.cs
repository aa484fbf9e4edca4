using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using BriteLix;

/// <summary>
/// The tips of the master data, by type: lists for the download and after-tutorial pages, and one
/// tip picked at random for a battle or its result.
/// </summary>
public class TipsService : DomainService<MasterTip>, IService
{
    private static readonly Random random = new Random();

    public TipsService()
    {
        crud = CRUDFactory.GetCRUDByModel<MasterTip>();
    }

    public void Init()
    {
    }

    /// <summary>
    /// The tips of this type, in id order, or shuffled when isRandom is set. Never null.
    /// </summary>
    public List<MasterTip> GetListTip(TipTypeEnum type, bool isRandom)
    {
        List<MasterTip> all = crud.GetListAll() ?? new List<MasterTip>();
        List<MasterTip> result = all.Where(t => t != null && t.TipType == type).OrderBy(t => t.Id, StringComparer.Ordinal).ToList();
        if (isRandom)
        {
            lock (random)
            {
                for (int i = result.Count - 1; i > 0; i--)
                {
                    int j = random.Next(i + 1);
                    MasterTip tmp = result[i];
                    result[i] = result[j];
                    result[j] = tmp;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// One tip of this type at random, or null when there is none.
    /// </summary>
    public MasterTip GetTip(TipTypeEnum type)
    {
        List<MasterTip> tips = GetListTip(type, false);
        if (tips.Count == 0)
        {
            return null;
        }
        lock (random)
        {
            return tips[random.Next(tips.Count)];
        }
    }

    public MasterTip GetWinTip()
    {
        return GetTip(TipTypeEnum.WIN);
    }

    public MasterTip GetLoseTip()
    {
        return GetTip(TipTypeEnum.LOSE);
    }
}
