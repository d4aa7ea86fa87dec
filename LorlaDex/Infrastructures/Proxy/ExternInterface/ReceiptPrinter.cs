/*
 * Satisfies the IReceiptPrinter contract; opening, closing and printing a ReceiptInfo all return
 * immediately without doing any work.
 */
namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    using LorlaDex.Entities.EnterOutManage;

    public class ReceiptPrinter : IReceiptPrinter
    {
        public void OpenReceiptPrinter()
        {
        }

        public void CloseReceiptPrinter()
        {
        }

        public void PrintReceipt(ReceiptInfo receiptInfo)
        {
        }
    }
}
