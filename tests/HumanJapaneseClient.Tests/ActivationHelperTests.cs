/*
 * Checks activation on a machine that has none: it reports not activated, has exactly one 20-byte
 * hashed identifier that stays the same between instances, and refuses codes whose signature does
 * not match.
 */
using System;
using HumanJapaneseClient;
using Xunit;

public class ActivationHelperTests
{
    [Fact]
    public void ThisMachineIsNotActivatedAndHasOneStableIdentifier()
    {
        ActivationHelper helper = new ActivationHelper();

        Assert.False(helper.IsActivated);
        Assert.Single(helper.HashedMachineIdentifiers);
        Assert.Equal(20, helper.HashedMachineIdentifiers[0].Length);
        // A second helper must hash the same identifier, or activation codes would not survive a
        // restart.
        Assert.Equal(helper.HashedMachineIdentifiers[0], new ActivationHelper().HashedMachineIdentifiers[0]);
    }

    [Fact]
    public void ActivationCodesThatDoNotMatchAreRefused()
    {
        ActivationHelper helper = new ActivationHelper();
        byte[] thisMachine = helper.HashedMachineIdentifiers[0];
        byte[] otherMachine = new byte[20];
        byte[] wrongSignature = new byte[20];
        for (int i = 0; i < wrongSignature.Length; i++)
            wrongSignature[i] = 0xA5;

        // Both a foreign identifier and this machine's own identifier are refused with this
        // signature.
        Assert.False(helper.IsValidActivationCode(otherMachine, wrongSignature));
        Assert.False(helper.IsValidActivationCode(thisMachine, wrongSignature));

        // Even written to storage, codes that fail validation must not activate the helper.
        helper.WriteActivationInfo(new[] { Convert.ToBase64String(thisMachine) }, new[] { Convert.ToBase64String(wrongSignature) });
        Assert.False(helper.IsActivated);
    }
}
