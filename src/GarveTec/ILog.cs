using System.Collections.Generic;

namespace GarveTec
{
    /// <summary>
    /// UniversalLogからエクスポートされるログが実装するインターフェース
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// エクスポート時
        /// </summary>
        /// <returns></returns>
        IDictionary<string, object> Export();

        /// <summary>
        /// エクスポート時、最小にした時
        /// </summary>
        /// <returns></returns>
        IDictionary<string, object> ExportMinimize();

        /// <summary>
        /// インポート時
        /// </summary>
        /// <param name="data"></param>
        void Import(IDictionary<string, object> data);
    }
}
