/*
 * Describes a dog with its owner and image URL; Modified and Deleted stay null until set.
 */
using System;

namespace BrilaTix.ApiServices.Models.Response
{
    public class DogResponse : Response
    {
        public int Id { get; set; }
        public OwnerResponse Owner { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public DateTime? Modified { get; set; }
        public DateTime? Deleted { get; set; }
    }
}
