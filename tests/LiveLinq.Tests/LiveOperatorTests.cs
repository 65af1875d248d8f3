/*
 * Checks that live views over a source collection keep up with changes. Each test builds a view or
 * aggregate once. It then edits the source through Add, RemoveAt or a property setter, and checks
 * that the view's contents or Value already reflect the edit without the view being rebuilt. Every
 * Person setter raises PropertyChanged with the property's name, so the views can observe property
 * edits as well as collection edits. People returns a new three-person collection on each call, so
 * no test sees another test's edits. Sorted makes each comparison independent of the order in
 * which a view yields its items.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews.Xml;
using Xunit;

namespace LiveLinq.Tests
{
    public class Person : INotifyPropertyChanged
    {
        private string _name;
        private int _age;

        public string Name
        {
            get { return _name; }
            set { _name = value; OnChanged("Name"); }
        }

        public int Age
        {
            get { return _age; }
            set { _age = value; OnChanged("Age"); }
        }

        private string _city;

        public string City
        {
            get { return _city; }
            set { _city = value; OnChanged("City"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnChanged(string name)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Handlers can only be added through an INotifyPropertyChanged cast and are kept in _changed.
    /// Name is a plain virtual auto-property whose setter here raises nothing.
    /// </summary>
    public class Badge : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _changed;

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { _changed += value; }
            remove { _changed -= value; }
        }

        public virtual string Name { get; set; }

        protected virtual void OnPropertyChanged(string name)
        {
            var handler = _changed;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }

    public class LiveOperatorTests
    {
        private static ObservableCollection<Person> People()
        {
            return new ObservableCollection<Person>
            {
                new Person { Name = "Ann", Age = 30, City = "Oslo" },
                new Person { Name = "Bob", Age = 17, City = "Bergen" },
                new Person { Name = "Cid", Age = 45, City = "Oslo" },
            };
        }

        private static string[] Sorted(IEnumerable<string> items)
        {
            return items.OrderBy(x => x).ToArray();
        }

        [Fact]
        public void WhereFollowsAddPropertyChangeAndRemove()
        {
            var people = People();
            // Ages 30, 17 and 45 leave Ann and Cid. Adding Dan at 20 makes three, and raising Bob
            // to 18 makes four. Dropping Dan to 10 takes him out, and removing Ann leaves Bob and
            // Cid.
            var adults = people.AsLive().Where(p => p.Age >= 18);
            Assert.Equal(new[] { "Ann", "Cid" }, Sorted(adults.Select(p => p.Name)));

            var dan = new Person { Name = "Dan", Age = 20 };
            people.Add(dan);
            Assert.Contains(dan, adults);

            people[1].Age = 18;
            Assert.Equal(4, adults.Count);

            dan.Age = 10;
            Assert.DoesNotContain(dan, adults);

            people.RemoveAt(0);
            Assert.Equal(new[] { "Bob", "Cid" }, Sorted(adults.Select(p => p.Name)));
        }

        [Fact]
        public void SelectFollowsAddPropertyChangeAndRemove()
        {
            var people = People();
            var names = people.AsLive().Select(p => p.Name + "/" + p.City);

            // The projected strings must follow a renamed Name, an added person and a removed
            // person. So a selector result that reads Name or City has to be recomputed when
            // either property changes.
            people[0].Name = "Anna";
            people.Add(new Person { Name = "Dan", City = "Lund" });
            people.RemoveAt(1);
            Assert.Equal(new[] { "Anna/Oslo", "Cid/Oslo", "Dan/Lund" }, Sorted(names));
        }

        [Fact]
        public void SelectIntoATypeWithAnExplicitPropertyChangedEventNotifiesItsSubscribers()
        {
            var people = People();
            var badges = people.AsLive().Select(p => new Badge { Name = p.Name });
            // First enumerates the live view and keeps the Badge made for Ann. The later assertion
            // reads that same reference, so the renamed value must reach the existing object
            // rather than a new one.
            var badge = badges.First(b => b.Name == "Ann");
            int notified = 0;
            ((INotifyPropertyChanged)badge).PropertyChanged += (s, e) => notified++;

            people[0].Name = "Anna";
            Assert.Equal("Anna", badge.Name);
            Assert.NotEqual(0, notified);
        }

        [Fact]
        public void OrderByKeepsTheOrderWhenKeysChange()
        {
            var people = People();
            var byAge = people.AsLive().OrderBy(p => p.Age);
            // Ages 17, 30 and 45 order as Bob, Ann, Cid. Then Cid drops to 5 and moves to the
            // front, Dan at 20 lands between Bob and Ann, and removing Ann leaves Cid 5, Bob 17,
            // Dan 20.
            Assert.Equal(new[] { "Bob", "Ann", "Cid" }, byAge.Select(p => p.Name).ToArray());

            people[2].Age = 5;
            people.Add(new Person { Name = "Dan", Age = 20 });
            people.RemoveAt(0);
            Assert.Equal(new[] { "Cid", "Bob", "Dan" }, byAge.Select(p => p.Name).ToArray());
        }

        [Fact]
        public void GroupByMovesItemsBetweenGroups()
        {
            var people = People();
            var byCity = people.AsLive().GroupBy(p => p.City);
            // Groups with no members are filtered out, so a group emptied by a move or a removal
            // does not appear in the string. Keys and names are sorted so the text does not depend
            // on the view's order.
            System.Func<string> groups = () => string.Join(" ", byCity.Where(g => g.Any()).OrderBy(g => g.Key).Select(g => g.Key + ":" + string.Join(",", Sorted(g.Select(p => p.Name)))));
            Assert.Equal("Bergen:Bob Oslo:Ann,Cid", groups());

            // Bob moving to Oslo empties Bergen, and Dan opens Lund. Removing Ann then leaves Oslo
            // with Bob and Cid.
            people[1].City = "Oslo";
            people.Add(new Person { Name = "Dan", City = "Lund" });
            people.RemoveAt(0);
            Assert.Equal("Lund:Dan Oslo:Bob,Cid", groups());
        }

        [Fact]
        public void JoinFollowsKeyChangesOnBothSides()
        {
            var people = People();
            var countries = new ObservableCollection<Person> { new Person { Name = "NO", City = "Oslo" }, new Person { Name = "SE", City = "Lund" } };
            // Only equal City keys pair up, so at first Ann and Cid meet NO in Oslo. Bob moving to
            // Lund pairs him with SE, and NO moving to Bergen leaves the Oslo people unmatched.
            // Dan in Lund adds a second SE pair.
            var joined = people.AsLive().Join(countries.AsLive(), p => p.City, c => c.City, (p, c) => p.Name + "@" + c.Name);
            Assert.Equal(new[] { "Ann@NO", "Cid@NO" }, Sorted(joined));

            people[1].City = "Lund";
            countries[0].City = "Bergen";
            people.Add(new Person { Name = "Dan", City = "Lund" });
            Assert.Equal(new[] { "Bob@SE", "Dan@SE" }, Sorted(joined));
        }

        [Fact]
        public void UnionFollowsBothSources()
        {
            var people = People();
            var more = new ObservableCollection<Person> { new Person { Name = "Zed" } };
            // Three people plus one are four distinct instances. Afterwards Yan is added on the
            // right side and Ann is removed on the left.
            var all = people.AsLive().Union(more.AsLive());
            Assert.Equal(4, all.Count);

            more.Add(new Person { Name = "Yan" });
            people.RemoveAt(0);
            Assert.Equal(new[] { "Bob", "Cid", "Yan", "Zed" }, Sorted(all.Select(p => p.Name)));
        }

        [Fact]
        public void SumFollowsAddPropertyChangeAndRemove()
        {
            var people = People();
            // 30 + 17 + 45 = 92. Adding 8 gives 100, Ann going from 30 to 40 gives 110, and
            // removing Bob's 17 gives 93.
            var total = people.AsLive().LiveSum(p => p.Age);
            Assert.Equal(92, total.Value);

            people.Add(new Person { Age = 8 });
            people[0].Age = 40;
            people.RemoveAt(1);
            Assert.Equal(93, total.Value);
        }

        [Fact]
        public void AggregatesWithOtherPredicatesSelectorsOrSeedsOnOneViewKeepTheirOwnResults()
        {
            // Several aggregates over one view must each keep their own predicate, selector or
            // seed. Name lengths 3 + 3 + 3 give 9, and the seed of 100 plus the ages' 92 gives
            // 192.
            var people = People().AsLive();
            Assert.Equal(2, people.LiveCount(p => p.City == "Oslo").Value);
            Assert.Equal(1, people.LiveCount(p => p.City == "Bergen").Value);
            Assert.Equal(92, people.LiveSum(p => p.Age).Value);
            Assert.Equal(9, people.LiveSum(p => p.Name.Length).Value);
            Assert.Equal(92, people.LiveAggregate(0, (a, p) => a + p.Age, (a, p) => a - p.Age, (a, p) => true).Value);
            Assert.Equal(192, people.LiveAggregate(100, (a, p) => a + p.Age, (a, p) => a - p.Age, (a, p) => true).Value);
        }

        [Fact]
        public void MaxFollowsRemovalOfTheMaximum()
        {
            var people = People();
            var lastName = people.AsLive().LiveMax(p => p.Name);
            var oldest = people.AsLive().LiveMax(p => p.Age);
            Assert.Equal("Cid", lastName.Value);
            Assert.Equal(45, oldest.Value);
            // Records Value at each change notification of the age maximum. Removing Cid (45) must
            // bring the maximum to 30 from the remaining 30 and 17, and the list shows the handler
            // saw 30 exactly once.
            var seen = new List<int>();
            ((INotifyPropertyChanged)oldest).PropertyChanged += (s, e) => seen.Add(oldest.Value);

            people.RemoveAt(2);
            Assert.Equal("Bob", lastName.Value);
            Assert.Equal(new[] { 30 }, seen);
        }

        [Fact]
        public void XmlElementsFollowTheDocument()
        {
            var root = XElement.Parse("<r><a n='1'/><b/><a n='2'/></r>");
            // Starts with the two <a> children. After appending a third, removing the first and
            // renaming <b> to a, the view holds n=2, n=3 and the renamed element, which has no n
            // attribute and maps to "b".
            var items = root.AsLive().Elements("a");
            Assert.Equal(2, items.Count);

            root.Add(new XElement("a", new XAttribute("n", "3")));
            root.Elements("a").First().Remove();
            root.Element("b").Name = "a";
            Assert.Equal(new[] { "2", "3", "b" }, Sorted(items.Select(e => (string)e.Attribute("n") ?? "b")));
        }

        [Fact]
        public void DeletedRowIgnoresBeginEditThroughIEditableObject()
        {
            var people = People();
            var row = people.AsLive().Rows[0];
            // Delete on the view's first row takes Ann out of the source collection itself, as the
            // count of 2 shows.
            row.Delete();
            Assert.Equal(2, people.Count);

            // what a grid calls on its current row; only the row's own BeginEdit throws
            ((IEditableObject)row).BeginEdit();
            // After the interface BeginEdit, the row must still be Detached.
            Assert.Equal(C1.LiveLinq.LiveViews.ViewRowState.Detached, row.RowState);
        }
    }
}
