/*
 * Contract for querying raw bytes from an MCU and for processing received data.
 */
namespace TorreVik.Controller
{
    public interface IMCUData
    {
        byte[] QueryDataFromMCU(); 
        void ProcessDataFromMCU(); 
    }
}
