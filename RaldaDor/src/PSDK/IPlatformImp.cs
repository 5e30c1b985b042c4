// The native side of the SDK: AndroidImp on the device, PCImp elsewhere.
namespace PSDK
{
    public interface IPlatformImp
    {
        /// <summary>
        /// type is a ConfigType value.
        /// </summary>
        string getConfig(int type);

        /// <summary>
        /// json carries a FuncType "type" field and that function's arguments.
        /// </summary>
        void request(string json);
    }
}
