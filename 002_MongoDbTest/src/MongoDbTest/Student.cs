/*
 * Holds a student's first and last name, age and subjects as plain settable properties.
 */
using System;
using System.Collections.Generic;

namespace MongoDbTest
{
    public class Student
    {
        public String FirstName { get; set; }
        public String LastName { get; set; }
        public int Age { get; set; }
        public IEnumerable<string> Subjects { get; set; }
    }
}
