/*
 * Seeds the local "school" database's "student" collection with three students, then runs an
 * update, a filtered read, an untyped BsonDocument read and a delete against it, in that order, so
 * each step sees what earlier steps wrote.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vjezba_01
{
    class Program
    {
        //create students
        static IEnumerable<Student> GetStudents()
        {
            List<Student> students = new List<Student>();

            Student student = new Student { FirstName = "Marko", LastName = "Marković", Age = 23, Subjects = new List<string> { "Engleski", "Matematika", "Fizika", "Kemija" } };
            students.Add(student);

            student = new Student { FirstName = "Ivo", LastName = "Ivić", Age = 25, Subjects = new List<string> { "Francuski", "Matematika", "Fizika", "Psihologija" } };
            students.Add(student);

            // Ana is given no Subjects, so her Subjects property stays null when stored.
            student = new Student();
            student.FirstName = "Ana";
            student.LastName = "Anić";
            student.Age = 19;

            students.Add(student);
            return students;
        }

        static void Main(string[] args)
        {
            MongoClient dbClient = new MongoClient("mongodb://localhost:27017");
            var database = dbClient.GetDatabase("school");
            IMongoCollection<Student> collection = database.GetCollection<Student>("student");
            // Each run inserts fresh copies with new ids, so repeated runs accumulate duplicate
            // students.
            collection.InsertMany(GetStudents());
            #region Update(Set)
            // Builds one update that changes both fields together; it is applied below to the
            // first document whose FirstName is Ivo, so that student becomes Ante, age 55.
            var update = Builders<Student>.Update.Set(x => x.FirstName, "Ante")
                .Set(x => x.Age, 55);
            // update using findOneAndUpdate
            Student updatedStudent = collection.FindOneAndUpdate(x => x.FirstName == "Ivo", update);
            #endregion
            //find
            collection.Find(x => x.FirstName == "Marko" || x.FirstName == "Ante").ForEachAsync(x => Console.WriteLine("{0} {1} {2}", x.FirstName, x.LastName, x.Age));
            #region Dinamicke varijable (BsonDocument)
            // Reads the same collection as raw BsonDocuments, so the filter must name the field by
            // its stored string "FirstName".
            var dynamicCollection = database.GetCollection<BsonDocument>("student");
            var filter = new FilterDefinitionBuilder<BsonDocument>().Eq("FirstName", "Marko");
            //materlisamo u list
            var documents = dynamicCollection.Find(filter).ToList();
            foreach (var item in documents)
            {
                Console.WriteLine("{0}", item.ToString());
            }
            #endregion
            //delete
            var delete = collection.DeleteOne(x => x.FirstName == "Marko");

            Console.ReadLine();

        }

    }
}
