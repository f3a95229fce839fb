using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxroVio.Data;
using Xunit;

namespace IxroVio.Tests
{
    // The case list's and board's jobs through the first commit's data layer: moving a case to a status
    // (ListItem's "Move to", MoveTo's status buttons), putting a person on a case (a PersonItem dropped on
    // a card) and the hours assigned to each user (the search pad's person lists).
    [Collection("server")]
    public class CaseListTests
    {
        private readonly ServerFixture server;

        public CaseListTests(ServerFixture server)
        {
            this.server = server;
        }

        private async Task<WFItem> OnBoard(string make, string model)
        {
            long env = server.NewCase(make, model);
            var item = Assert.Single(await DataReader.ReadOneItem(env));
            DefaultData.Instance.items.Add(item);
            return item;
        }

        [Fact]
        public async Task MovedCaseKeepsItsNewStatus()
        {
            var item = await OnBoard("Ford", "Focus");
            long env = item.Envelope_id;
            var before = DateTime.Now;

            Assert.True(await DefaultData.Instance.SetStatus(3, env, -1, ""));
            DefaultData.Instance.Setdate(env);

            Assert.Equal(3, item.Status);
            Assert.True(item.transmit_date >= before);
            var local = DefaultData.Instance.h_stat.Last(h => h.envelope_id == env);
            Assert.Equal((1, 3, SessionInfo.Instance.user_id), (local.from_status_id, local.to_status_id, local.user_id));

            Assert.Equal(3, Assert.Single(await DataReader.ReadOneItem(env)).Status);
            Assert.True(await DataReader.ReadStatusHistory(30));
            var move = DefaultData.Instance.h_stat.Where(h => h.envelope_id == env).OrderBy(h => h.start_datetime).Last();
            Assert.Equal((1, 3, SessionInfo.Instance.user_id), (move.from_status_id, move.to_status_id, move.user_id));
        }

        [Fact]
        public async Task DroppedPersonsStayOnTheCaseUntilTakenOff()
        {
            var item = await OnBoard("Honda", "Accord");
            long env = item.Envelope_id;
            var ann = new Persons { user_id = 501, name = "Ann Lee", type = 1 };
            var bob = new Persons { user_id = 502, name = "Bob Ray", type = 1 };
            DefaultData.Instance.estim.AddRange(new[] { ann, bob });

            Assert.True(await DefaultData.Instance.SetPerson(ann, env));
            Assert.True(await DefaultData.Instance.SetPerson(bob, env));
            Assert.True(await DefaultData.Instance.SetPerson(ann, env));
            Assert.Equal(new[] { 501, 502 }, item.BtEstList.Select(p => p.user_id).OrderBy(i => i));
            Assert.Equal(new[] { 501, 502 }, Assert.Single(await DataReader.ReadOneItem(env)).BtEstList.Select(p => p.user_id).OrderBy(i => i));

            Assert.True(await DefaultData.Instance.DelPerson(ann, env));
            Assert.Equal(new[] { 502 }, item.BtEstList.Select(p => p.user_id));
            Assert.Equal(new[] { 502 }, Assert.Single(await DataReader.ReadOneItem(env)).BtEstList.Select(p => p.user_id));
        }

        // a person is put on (or taken off) only a case that the board holds
        [Fact]
        public async Task PersonOnCaseNotOnBoardIsNotSent()
        {
            long env = server.NewCase("Kia", "Rio");
            var cat = new Persons { user_id = 503, name = "Cat Day", type = 1 };
            DefaultData.Instance.estim.Add(cat);

            Assert.False(await DefaultData.Instance.SetPerson(cat, env));
            Assert.Empty(Assert.Single(await DataReader.ReadOneItem(env)).BtEstList);
        }

        // the hours are the assigned lines' hours on the board's cases; lines of other cases and
        // assignments whose line is gone count for nothing
        [Fact]
        public async Task AssignedHoursSumTheBoardsAssignedLines()
        {
            var item = await OnBoard("Mazda", "3");
            long env = item.Envelope_id, offBoard = server.NewCase("Mazda", "6");
            var data = DefaultData.Instance;
            data.all_details.AddRange(new[]
            {
                new DetailItem { envelope_id = env, db_reference = 1, mod_db_hours = 1.5m },
                new DetailItem { envelope_id = env, db_reference = 2, mod_db_hours = 2m },
                new DetailItem { envelope_id = env, db_reference = 3, mod_db_hours = 4m },
                new DetailItem { envelope_id = offBoard, db_reference = 1, mod_db_hours = 8m },
            });
            data.SetAssignUserTODetail(env, 601, 1, true);
            data.SetAssignUserTODetail(env, 601, 2, true);
            data.SetAssignUserTODetail(env, 602, 3, true);
            data.SetAssignUserTODetail(offBoard, 601, 1, true);
            data.SetAssignUserTODetail(env, 602, 9, true);

            var hours = data.AssignedHours;
            Assert.Equal(3.5, hours[601]);
            Assert.Equal(4, hours[602]);

            data.SetAssignUserTODetail(env, 601, 2, false);
            Assert.Equal(1.5, data.AssignedHours[601]);
        }
    }
}
