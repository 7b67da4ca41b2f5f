/*
 * Holds a dog name plus an optional id and nullable modified and deleted times.
 */
using System;

namespace BrilaTix.ApiServices.Models.Request
{
    public class DogRequest
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public DateTime? Modified { get; set; }
        public DateTime? Deleted { get; set; }
    }
}
