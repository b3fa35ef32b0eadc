/*
 * Mutable progress percentage, starting at 0, shared by reference between callers.
 */
namespace Mascot_TX.ManualUpdate
{
    public class UpdatePercenteage
    {
        public UpdatePercenteage()
        {
            Percenteage = 0;
        }
        public uint Percenteage { get; set; }
    }
}
