/*
 * Shape of each student document: _id holds the MongoDB document key, the rest map to stored
 * fields by name.
 */
using MongoDB.Bson;
using System.Collections.Generic;

namespace Vjezba_01
{
    public class Student
    {
        public ObjectId _id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int Age { get; set; }
        public IEnumerable<string> Subjects { get; set; }
    }
}
