/*
 * Checks the generic stored-procedure data layer on Brand rows. Each test inserts its own brands
 * under fresh Guid names, so rows left in the shared database by other tests or earlier runs
 * cannot change its result. The tests then read those rows back through Get, List, Update or
 * Delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommerceFulfillment.DataAccess;
using CommerceFulfillment.Entity;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The data layer's stored-procedure calls on Brand, against the SQL Server stand-in.
    /// </summary>
    public class BrandDataAccessTests
    {
        private readonly SqlStoredProcedureDataAccess<Brand> brands;

        public BrandDataAccessTests()
        {
            // xUnit builds a new instance for every test, so StartSqlServer runs before each one,
            // and the data access object is only made after it.
            StandIns.StartSqlServer();
            brands = new SqlStoredProcedureDataAccess<Brand>();
        }

        /// <summary>
        /// Every value but Name is fixed, so later reads can compare the stored APIKey with "key"
        /// and SecurityToken with "token". The endpoint URL is only compared as text in this class.
        /// </summary>
        private Brand Insert(string name)
        {
            return brands.Insert(new Brand { Name = name, APIKey = "key", SecurityToken = "token", EndpointUrl = "http://127.0.0.1:1/", ServiceImplementationName = "Talbelor" });
        }

        [Fact]
        public void InsertAssignsNewIdsAndGetReadsTheRowBack()
        {
            Brand first = Insert("Insert-" + Guid.NewGuid());
            Brand second = Insert("Insert-" + Guid.NewGuid());

            // Insert must give back the brand with its database id filled in, and a later insert
            // must get a larger id.
            Assert.True(first.Id > 0);
            Assert.True(second.Id > first.Id);
            Brand read = brands.Get(second.Id);
            Assert.Equal(second.Name, read.Name);
            Assert.Equal("token", read.SecurityToken);
            Assert.Equal("http://127.0.0.1:1/", read.EndpointUrl);
        }

        [Fact]
        public void ListFiltersOnGivenValuesOnly()
        {
            string name = "List-" + Guid.NewGuid();
            Brand brand = Insert(name);
            Brand other = Insert("List-" + Guid.NewGuid());

            Assert.Equal(new[] { brand.Id }, brands.List(new Dictionary<string, object> { { "Name", name } }).Select(b => b.Id));
            // A null value and a key that matches no column must both be ignored, so this call is
            // expected to return every brand, including the two inserted above.
            List<int> all = brands.List(new Dictionary<string, object> { { "Name", null }, { "NoSuchColumn", 1 } }).Select(b => b.Id).ToList();
            Assert.Contains(brand.Id, all);
            Assert.Contains(other.Id, all);
            Assert.Empty(brands.List(new Dictionary<string, object> { { "Name", "nothing matches this" } }));
        }

        [Fact]
        public void UpdateChangesTheStoredRow()
        {
            Brand brand = Insert("Update-" + Guid.NewGuid());
            brand.SecurityToken = "new token";
            brand.EndpointUrl = "http://127.0.0.1:2/";
            brand.APIKey = "not listed";

            // Only the listed properties are written. APIKey was changed in memory but is not
            // listed, so the stored row must still hold "key".
            brands.Update(brand, new[] { "SecurityToken", "EndpointUrl" });

            Brand read = brands.Get(brand.Id);
            Assert.Equal("new token", read.SecurityToken);
            Assert.Equal("http://127.0.0.1:2/", read.EndpointUrl);
            Assert.Equal(brand.Name, read.Name);
            Assert.Equal("key", read.APIKey);
        }

        [Fact]
        public void DeleteRemovesTheRow()
        {
            Brand brand = Insert("Delete-" + Guid.NewGuid());

            brands.Delete(brand.Id);

            // A deleted id must read back as null rather than throw.
            Assert.Null(brands.Get(brand.Id));
        }
    }
}
