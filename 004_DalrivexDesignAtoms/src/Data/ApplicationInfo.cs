/*
 * Row of the ApplicationInfo table, which migration 8 creates, holding a last notification time.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dalrivex.DesignAtoms.Data
{
    [Table("ApplicationInfo")]
    public class ApplicationInfo
    {
        public int Id { get; set; }
        public DateTime LastNotificationTime { get; set; }
    }
}
