/*
 * Encodes a customer ID as a 40-by-40 QR code with ZXing and returns the bit matrix in its text
 * form. Any encoding failure is caught, and a fixed message string is returned instead, so callers
 * have to check the returned text rather than catch an exception.
 */
using System;
using ZXing;
using SyteTra.Core.Interfaces;
using ZXing.Common;
using SyteTra.Core.Models;
using Prism.Events;
using SyteTra.Logging.Interfaces;




namespace SyteTra.Core.Services
{
    public class BarcodeService : IBarcodeService
    {
        private ILogService _logService;
        private IEventAggregator _eventAggregator;
        private IFileService _fileService;


        public BarcodeService(ILogService logService, IEventAggregator eventAggregator, IFileService fileService)
        {
            _logService = logService;
            _eventAggregator = eventAggregator;
            _fileService = fileService;


        }
        public string GenerateQRCode(string customerID)
        {
            ZXing.QrCode.QRCodeWriter qrCode = new ZXing.QrCode.QRCodeWriter();
            BarcodeFormat format = BarcodeFormat.QR_CODE;

            int width = 40;
            int height = 40;

            try
            {
                // BitMatrix.ToString draws each module as characters, so the result is a text
                // grid, not an image or the encoded data.
                return qrCode.encode(customerID, format, height, width).ToString();
            }
            catch (Exception ex)
            {           
            }

            return "Can not create QR Code";
        }
    }
}
