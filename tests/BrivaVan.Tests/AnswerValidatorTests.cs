/*
 * Tests each answer validator's IsValid against sample answers and a config that sets its limits,
 * and the IsDirty rule that an answer counts as changed only when it moves to a different,
 * non-empty value. The first argument of IsValid is null in every case.
 */
using System;
using BrivaVan.Features.Form.Answer;
using BrivaVan.Models.Forms.UI;
using Xunit;

namespace BrivaVan.Tests
{
    public class AnswerValidatorTests
    {
        [Theory]
        [InlineData("5", true)]
        [InlineData("0", false)]
        [InlineData("11", false)]
        [InlineData("4.5", false)]
        [InlineData("", false)]
        public void Int_answer_must_be_a_whole_number_in_its_range(string answer, bool valid)
        {
            // With a range of 1 to 10, 0 and 11 fall outside it, 4.5 is not whole, and an empty
            // string is not a number.
            Assert.Equal(valid, new IntValidator().IsValid(null, answer, new IntConfig { MinInteger = 1, MaxInteger = 10 }));
        }

        [Fact]
        public void Int_answer_with_no_range_takes_any_number()
        {
            // An IntConfig with no limits set still accepts a negative value such as -400.
            Assert.True(new IntValidator().IsValid(null, "-400", new IntConfig()));
        }

        [Theory]
        [InlineData("2.25", true)]
        [InlineData("2.255", false)]
        [InlineData("3.5", false)]
        [InlineData("abc", false)]
        public void Decimal_answer_has_two_places_at_most_within_its_range(string answer, bool valid)
        {
            // 2.255 is within 1 to 3 but fails on its third decimal place; 3.5 fails only on
            // range.
            Assert.Equal(valid, new DecimalValidator().IsValid(null, answer, new DecimalConfig { MinDouble = 1, MaxDouble = 3 }));
        }

        [Theory]
        [InlineData("name@example.com", true)]
        [InlineData("name.example.com", false)]
        [InlineData("name@", false)]
        public void Email_answer_must_be_an_address(string answer, bool valid)
        {
            Assert.Equal(valid, new EmailAddressValidator().IsValid(null, answer, null));
        }

        [Theory]
        [InlineData("SW1A 1AA", true)]
        [InlineData("SW1A-1AA", false)]
        [InlineData("", false)]
        public void Postcode_answer_takes_letters_digits_and_spaces(string answer, bool valid)
        {
            // A hyphen is rejected, and so is an empty answer.
            Assert.Equal(valid, new PostcodeValidator().IsValid(null, answer, null));
        }

        [Theory]
        [InlineData("abc", false)]
        [InlineData("abcdef", false)]
        [InlineData("abcd", true)]
        public void Text_answer_length_follows_its_config(string answer, bool valid)
        {
            // With limits of 4 and 5, three and six characters fail and four passes, so the
            // minimum is inclusive.
            Assert.Equal(valid, new TextValidator().IsValid(null, answer, new TextConfig { MinLength = 4, MaxLength = 5 }));
        }

        [Fact]
        public void Date_answer_must_fall_between_its_dates()
        {
            var config = new DateConfig { MinDate = new DateTime(2026, 1, 1), MaxDate = new DateTime(2026, 12, 31) };
            Assert.True(new DateTimeValidator().IsValid(null, new DateTime(2026, 6, 1), config));
            Assert.False(new DateTimeValidator().IsValid(null, new DateTime(2027, 1, 1), config));
            // A null answer fails even when both bounds are set.
            Assert.False(new DateTimeValidator().IsValid(null, null, config));
        }

        [Fact]
        public void An_answer_is_dirty_only_when_it_changes_to_a_value()
        {
            var text = new TextValidator();
            Assert.True(text.IsDirty(null, "a"));
            Assert.False(text.IsDirty("a", "a"));
            // A change to an empty string is not dirty, while a selection list that gains an item
            // is.
            Assert.False(text.IsDirty("a", ""));
            Assert.True(new SelectionListValidator().IsDirty(new object[] { "x" }, new object[] { "x", "y" }));
        }
    }
}
