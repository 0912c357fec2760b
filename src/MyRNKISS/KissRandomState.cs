namespace MyRNKISS
{
    /// <summary>
    /// The state of Marsaglia's KISS generator: z and w are the multiply-with-carry part, jsr the
    /// shift-register part and jcong the congruential part. Module1.UniformRandom makes one step of
    /// it. jsr, z and w must not be 0.
    /// </summary>
    public struct KissRandomState
    {
        public uint z, w, jsr, jcong;
    }
}
