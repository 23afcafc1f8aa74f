/*
 * Maps PRODUCTS rows that link a store ProductId to a course, order, active flag, associated
 * product and tag; no property is marked as primary key.
 */
using SQLite;

namespace DraneRex.Shared.Models
{
    [Table("PRODUCTS")]
    public class LocalProduct
    {
        public int Id { get; set; }
        public int CourseId { get; set; }
        public int OrderId { get; set; }
        public string ProductId { get; set; }
        public bool IsActive { get; set; }
        public int AssociatedProductId { get; set; }
        public string Tag { get; set; }
    }
}
