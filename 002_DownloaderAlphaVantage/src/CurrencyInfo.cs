/*
 * Pairs a currency's short name with its full name in mutable fields.
 */
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace Downloader.AlphaVantage;

internal struct CurrencyInfo
{
    public string ShortName;
    public string FullName;
}
