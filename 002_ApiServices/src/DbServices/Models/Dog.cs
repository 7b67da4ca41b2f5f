/*
 * Dog is the row model for the DOG table. Its constants supply table and column names for SQL
 * text, and its [Column] attributes let an attribute-based type map bind columns such as ID and
 * IMAGE to properties whose names differ from them.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace BrilaTix.DbServices.Models
{
    public class Dog
    {
        public const string TABLE_NAME = "DOG";

        public const string COLUMN_NAME_ID = "ID";
        public const string COLUMN_NAME_WEBID = "WEB_ID";
        public const string COLUMN_NAME_NAME = "NAME";
        public const string COLUMN_NAME_IMAGE = "IMAGE";
        public const string COLUMN_NAME_ISDELETED = "ISDELETED";
        public const string COLUMN_NAME_MODIFIED_UTC = "MODIFIED_UTC";
        public const string COLUMN_NAME_DELETED_UTC = "DELETED_UTC";

        /// <summary>
        /// Short aliases with the same values as the COLUMN_NAME_ constants, so either form yields
        /// identical SQL text.
        /// </summary>
        public const string TABLE = TABLE_NAME, ID = COLUMN_NAME_ID, WEBID = COLUMN_NAME_WEBID, NAME = COLUMN_NAME_NAME, IMAGE = COLUMN_NAME_IMAGE,
            ISDELETED = COLUMN_NAME_ISDELETED, MODIFIED_UTC = COLUMN_NAME_MODIFIED_UTC, DELETED_UTC = COLUMN_NAME_DELETED_UTC;


        [Column(COLUMN_NAME_ID)]
        public long? DogId { get; set; }

        [Column(COLUMN_NAME_WEBID)]
        public long? WebDogId { get; set; }

        /// <summary>
        /// Name has no [Column] attribute, so it can only bind through a map that matches by
        /// property name, such as Dapper's default map against the NAME column.
        /// </summary>
        public string Name { get; set; }


        [Column(COLUMN_NAME_IMAGE)]
        public string ImagePath { get; set; }
        [Column(COLUMN_NAME_MODIFIED_UTC)]
        public DateTime? ModifiedUtc { get; set; }
        [Column(COLUMN_NAME_DELETED_UTC)]
        public DateTime? DeletedUtc { get; set; }
        /// <summary>
        /// True only when ImagePath holds a non-whitespace character; null, empty and blank strings
        /// all give false.
        /// </summary>
        public bool HasImagePath()
        {
            return !string.IsNullOrWhiteSpace(ImagePath);
        }

        public Dog() { }
        /// <summary>
        /// Sets only the identity, web id, name and image path; both UTC timestamps stay null.
        /// </summary>
        public Dog(long id, long? webId, string name, string imagePath)
        {
            DogId = id;
            WebDogId = webId;
            Name = name;
            ImagePath = imagePath;
        }
    }
}
