/*
 * Writes two fixed students into the "student" collection of the local "school" database, then
 * reads and changes them. It finds the students named Marko three ways: as raw BSON documents, as
 * typed Student objects, and through a per-document callback. Last, it sets a new first name and
 * age on the first student named Ivo, then waits for input.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;

namespace MongoDbSchool
{
    class Program
    {
        /// <summary>
        /// Builds the seed data; _id is left at its default so the driver fills it in on insert.
        /// </summary>
        static IEnumerable<Student> GetStudents()
        {
            List<Student> studenti = new List<Student>();
            var s = new Student
            {
                FirstName = "Marko",
                LastName = "Horvat",
                Age = 23,
                Subjects = new List<string>() { "Engleski", "Matematika", "Fizika", "Kemija" }
            };
            studenti.Add(s);
            s = new Student
            {
                FirstName = "Ivo",
                LastName = "Ivić",
                Age = 25,
                Subjects = new List<string>() { "Francuski", "Matematika", "Fizika", "Psihologija" }
            };
            studenti.Add(s);
            return studenti;
        }


        static void Main(string[] args)
        {
            var client = new MongoClient("mongodb://localhost:27017");
            IMongoDatabase database = client.GetDatabase("school");
            database.GetCollection<Student>("student").InsertMany(GetStudents());
            // Reads the same collection untyped, so filters name fields by string and must match
            // the stored property name "FirstName".
            var collection = database.GetCollection<BsonDocument>("student");
            var filterBuilder = Builders<BsonDocument>.Filter;
            var filter = filterBuilder.Eq("FirstName", "Marko");

            List<BsonDocument> result = collection.Find(filter).ToList();
            foreach (BsonDocument item in result)
            {
                Console.WriteLine("{0}", item.ToString());
            }
            var studentCollection = database.GetCollection<Student>("student");
            // The lambda is turned into a server-side filter on the field mapped from
            // Student.FirstName.
            var students = studentCollection.Find(x => x.FirstName == "Marko").ToList();
            foreach (var item in students)
            {
                Console.WriteLine("{0} {1}",item.FirstName,item.LastName);
            }
            studentCollection.Find(x => x.FirstName == "Marko").ForEachAsync(x => Console.WriteLine("{0} {1}",x.FirstName,x.Age));
            var update = Builders<Student>.Update
                .Set(x => x.FirstName, "Ante")
                .Set(x => x.Age, 55);
            // Changes only the first document whose FirstName is "Ivo"; by default the driver
            // returns that document as it was before the update.
            var resultStudent = studentCollection.FindOneAndUpdate(x => x.FirstName == "Ivo", update);

            // Holds the console open until Enter is pressed.
            Console.ReadLine();

        }
    }
}
