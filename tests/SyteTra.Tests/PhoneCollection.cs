using Xunit;

namespace SyteTra.Tests
{
    /// <summary>Tests that share the stand-in phone (its data folder and state) run one at a time.</summary>
    [CollectionDefinition("Phone", DisableParallelization = true)]
    public class PhoneCollection { }
}
