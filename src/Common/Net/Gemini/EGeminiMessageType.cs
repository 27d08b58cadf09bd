/*
 * A byte-sized tag that marks a message as a request (0) or a response (1).
 */
namespace Common.Net.Gemini
{
    enum EGeminiMessageType : byte
    {
        REQUEST = 0,
        RESPONSE = 1
    }
}
