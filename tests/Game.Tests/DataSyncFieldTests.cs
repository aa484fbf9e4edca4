using Xunit;

// The user-data sync records each changed field under its snake_case name with both values (Field.cs).
public class DataSyncFieldTests
{
    class Model
    {
        public long DiamondFree { get; set; }
        public string NickName { get; set; }
    }

    [Fact]
    public void ChangedFieldIsRecordedUnderSnakeCaseNameWithBothValues()
    {
        var value = new Field<Model, long>(m => m.DiamondFree, 10, 25).ToDict();
        Assert.Equal("diamond_free", value["prop"]);
        Assert.Equal(10L, value["before"]);
        Assert.Equal(25L, value["after"]);
        Assert.Equal("nick_name", new Field<Model, string>(m => m.NickName, "a", "b").ToDict()["prop"]);
    }
}
