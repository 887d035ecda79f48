#!/usr/bin/perl
#==================================================
# Record edit script, generated <#CURRENT_DATE#>
# Run: perl script.pl input.mrk output.mrk
# Saved settings:
<#SAVED_ARGS#>#==================================================

<#NEW VARS#>
$Marc_String = '';
$bool_record = 0;

open(IN, '<', $ARGV[0]) or die "Cannot read $ARGV[0]: $!\n";
@lines = <IN>;
close(IN);
# An empty last line ends a record still pending at the end of the file.
push(@lines, '');

open(OUT, '>', $ARGV[1]) or die "Cannot write $ARGV[1]: $!\n";
binmode(OUT);

foreach $line (@lines) {
	$str_Data = $line;
	$str_Data =~ s/[\r\n]+\z//;
	if ($str_Data =~ /\S/) {
		$bool_record = 1;
<#MOD FIELD#>
		if (length($str_Data) > 0) {
			$Marc_String .= $str_Data . "\r\n";
		}
	} elsif ($bool_record == 1) {
<#ADD/DELETE FIELD#>
		if ($Marc_String ne '') {
			if ($Marc_String !~ /\r\n\z/) {
				$Marc_String .= "\r\n";
			}
			print OUT $Marc_String . "\r\n";
		}
		$Marc_String = '';
		$bool_record = 0;
	}
}
close(OUT);

sub trim {
	my $s = shift;
	$s =~ s/^\s+|\s+$//g;
	return $s;
}

# Removes trailing blanks, then one final period.
sub rtrim {
	my $s = shift;
	$s =~ s/\s+\z//;
	$s =~ s/\.\z//;
	return $s;
}

sub IsNumeric {
	my $s = shift;
	return ($s =~ /^\s*[-+]?(\d+\.?\d*|\.\d+)\s*$/) ? 1 : 0;
}
