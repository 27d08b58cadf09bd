/*
 * Contracts for running a Command and for encoding or decoding a Packet.
 */
namespace Common.Net.Simple
{
    public interface IInvoker
    {
        void Invoke(Command cmd);
    }

    public interface IWrapper
    {
        void Decode(Packet pck);
        void Encode(Packet pck);
    }
}
