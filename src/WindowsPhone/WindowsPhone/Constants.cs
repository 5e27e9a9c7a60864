/*
 * Pairs the GPS status codes 0 to 3 with the Vietnamese text shown for each: ready, initializing,
 * disabled, and position not found.
 */
namespace sdkMapControlWP8CS
{
    public static class Constants
    {
        public const int intGPSReady = 0;
        public const int intGPSInitializing = 1;
        public const int intGPSDisable = 2;
        public const int intGPSOther = 3;
        public const string stringGPSReady = "GPS đã sẵn sàng";
        public const string stringGPSInitializing = "GPS đang khởi động";
        public const string stringGPSDisable = "GPS đang tắt";
        public const string stringGPSOther = "GPS không xác định được vị trí";
    }
}
