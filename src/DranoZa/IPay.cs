/*
 * One-method contract that hands a PayParams value to Pay.
 */
using UnityEngine;

namespace DranoZa
{
    public interface IPay
    {
        void Pay(PayParams data);
    }
}
