/*
 * Flags enum whose only member, Component, has the value 1.
 */
using System;

namespace BrivaVan.Models.Config
{
    [Flags]
    public enum NewsAndAnnouncementAccessFlags
    {
        Component = 1
    }
}
