// Stand-in for the answer of the host's message box. The host answers with a WPF
// MessageBoxResult; this stand-in holds the same number in a plain struct, so that code calling
// the message service loads no WPF type, and compares equal to the MessageBoxResult of that
// number.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The user's answer to a message box.
    /// </summary>
    public struct VALVARIAMessageBoxResult
    {
        private readonly int _value;

        /// <summary>
        /// The answer of that MessageBoxResult number (1 is OK).
        /// </summary>
        public VALVARIAMessageBoxResult(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Whether the answer is that MessageBoxResult.
        /// </summary>
        public static bool operator ==(VALVARIAMessageBoxResult result, System.Windows.MessageBoxResult other)
        {
            return result._value == (int)other;
        }

        /// <summary>
        /// Whether the answer is not that MessageBoxResult.
        /// </summary>
        public static bool operator !=(VALVARIAMessageBoxResult result, System.Windows.MessageBoxResult other)
        {
            return result._value != (int)other;
        }

        /// <summary>
        /// Equal to another answer of the same number.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is VALVARIAMessageBoxResult && ((VALVARIAMessageBoxResult)obj)._value == _value;
        }

        /// <summary>
        /// The number.
        /// </summary>
        public override int GetHashCode()
        {
            return _value;
        }
    }
}
