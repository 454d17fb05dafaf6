using System.ComponentModel;

namespace ZALRELIO
{
    /// <summary>
    /// The program's serial port. Mono's SerialPort.ReadExisting waits for data until ReadTimeout
    /// and then throws when nothing is pending; this one returns what is pending, empty when
    /// nothing is, as the program's buffer clearing expects.
    /// </summary>
    public class SerialPort : System.IO.Ports.SerialPort
    {
        public SerialPort(IContainer container) : base(container)
        {
        }

        public new string ReadExisting()
        {
            return BytesToRead > 0 ? base.ReadExisting() : "";
        }
    }
}
