/*
 * Turns typed text into a currency short name with an async lookup and shows each outcome in a
 * message box. If the search fails, is cancelled or finds nothing, the caller gets its input back.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Downloader.AlphaVantage;

public static class Utils
{
    internal static async Task<string> FindCurrencyAsync(string text)
    {
        CurrencyInfo? currency;
        try { currency = await CurrencyDataDownloader.FindCurrencyAsync(text); }
        catch (Exception ex)
        {
            var result = MessageBox.Show(
                $"An error occurred while performing the search: {ex.Message}",
                "Error",
                MessageBoxButtons.RetryCancel,
                MessageBoxIcon.Error);
            // Retry runs the whole lookup again with the same text, so the error dialog can come
            // back until a search succeeds or Cancel returns the input unchanged.
            return result == DialogResult.Retry
                ? await FindCurrencyAsync(text)
                : text;
        }

        // A null result means no match, so the typed text is kept.
        if (currency is null)
        {
            MessageBox.Show($"Currency '{text}' was not found.", "Currency not found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return text;
        }

        MessageBox.Show(
            $"Currency found:\n{currency.Value.FullName} ({currency.Value.ShortName})",
            "Currency found",
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);

        // Only a successful match replaces the input with the found short name.
        return currency.Value.ShortName;
    }
}
