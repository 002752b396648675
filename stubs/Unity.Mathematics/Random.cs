// Stand-in for Unity.Mathematics.Random (Unity.Mathematics package): a small xorshift generator held in a struct, written from the game's callers.
namespace Unity.Mathematics
{
    /// <summary>
    /// 32-bit xorshift; the state advances in place, so calls on a field draw a sequence. The game
    /// never seeds its static Random (state 0, on which xorshift would stick at 0 and the real
    /// package throws or repeats one value): an unseeded state starts from a fixed non-zero seed,
    /// so it draws an ordinary, repeatable sequence.
    /// </summary>
    public struct Random
    {
        private const uint UnseededState = 0x6E624EB7u;

        private uint _state;

        public uint NextUInt()
        {
            if (_state == 0)
            {
                _state = UnseededState;
            }

            _state ^= _state << 13;
            _state ^= _state >> 17;
            _state ^= _state << 5;
            return _state;
        }
    }
}
