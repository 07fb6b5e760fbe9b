/*
 * Bit flags in which every member is a distinct power of two from 1 to 2^30, so members combine
 * with bitwise OR; for example, Component | Overview | UserEditable gives 11.
 */
using System;

namespace BrivaVan.Models.Config
{
    [Flags]
    public enum DetailsAccessFlags
    {
        Component = 1,
        Overview = 2,
        Hr = 4,
        UserEditable = 8,
        ControlStateName = 16,
        ControlStateAddress = 32,
        ControlStatePostCode = 64,
        ControlStateTelephone1 = 128,
        ControlStateTelephone2 = 256,
        ControlStateTelephone3 = 512,
        ControlStateMobile = 1024,
        ControlStateEmail = 2048,
        ControlStateNextOfKinAndEmergencyContact = 4096,
        ControlStatePin = 8192,
        ControlStatecDateOfBirth = 16384,
        ControlStateSex = 32768,
        ControlStatePaycode = 65536,
        ControlStateExternalReference = 131072,
        ControlStatecDateJoined = 262144,
        ControlStatecDateTransferred = 524288,
        ControlStateNiNumber = 1048576,
        UserEditableName = 2097152,
        UserEditableAddress = 4194304,
        UserEditablePostCode = 8388608,
        UserEditableTelephone1 = 16777216,
        UserEditableTelephone2 = 33554432,
        UserEditableTelephone3 = 67108864,
        UserEditableMobile = 134217728,
        UserEditableEmail = 268435456,
        UserEditableNextOfKinAndEmergencyContact = 536870912,
        /// <summary>
        /// Qualification takes 2^30, the highest bit an int-backed enum holds below the sign bit; a
        /// further flag at 2^31 would not fit int.
        /// </summary>
        Qualification = 1073741824
    }
}
